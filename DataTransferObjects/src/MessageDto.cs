/*
 * Chat message: id, type, read flag, partner, sender and chat ids held as strings, creation time
 * and text.
 */
using Contracts.Enums;

namespace DataTransferObjects;

public class MessageDto
{
	public long Id { get; set; }
	public MessageType MessageType { get; set; }
	public bool IsRead { get; set; }
	public string PartnerId { get; set; }
	public string SenderId { get; set; }
	public string ChatId { get; set; }
	public DateTimeOffset DateCreated { get; set; }
	public string Text { get; set; }
}
