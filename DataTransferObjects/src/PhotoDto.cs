/*
 * Photo upload as raw bytes, optionally naming a previous photo to remove.
 */
namespace DataTransferObjects;

public class PhotoDto
{
	public byte[] Bytes { get; set; }
	public string? RemovePrevious { get; set; }
}
