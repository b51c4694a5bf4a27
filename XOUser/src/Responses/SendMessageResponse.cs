/*
 * Result of a sent message; the constructor copies the id and creation time from a MessageDto.
 */
using DataTransferObjects;
using System;
using XOUser.Abstractions;

namespace XOUser.Responses
{
    public class SendMessageResponse : IResponse
    {
        public long MessageId { get; set; }
        public DateTimeOffset DateSent { get; set; }

        public SendMessageResponse(MessageDto dto)
        {
            MessageId = dto.Id;
            DateSent = dto.DateCreated;
        }
    }
}
