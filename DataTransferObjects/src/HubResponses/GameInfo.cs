/*
 * Describes one game as sent over the hub: board size and stones needed in a row, both players,
 * whose turn it is, the moves made and the stone icons. Two delegate fields let client code react
 * to new moves and to the final result.
 */
using System.Text.Json.Serialization;
using Contracts;

namespace DataTransferObjects.HubResponses;

public sealed class GameInfo : HubResponseBase
{
	public Action? MovesChanged;
	public Action<GameResult>? GameFinished;
	public string? GameId { get; set; }
	public int Rows { get; set; }
	public int Cols { get; set; }
	public int InARow { get; set; }
	public bool IsActive { get; set; }
	public string? FirstPlayerLabel { get; set; }
	public string? SecondPlayerLabel { get; set; }
	public string? FirstPlayerPhotoFileName { get; set; }
	public string? SecondPlayerPhotoFileName { get; set; }
	public long FirstPlayerId { get; set; }
	public long SecondPlayerId { get; set; }
	public long TurnPlayerId { get; set; }
	public List<MoveInfo> Moves { get; set; }
	public DateTimeOffset DateCreated { get; set; }
	public string? XStone { get; set; }
	public string? OStone { get; set; }
	/// <summary>
	/// The ignored properties are left out of JSON and live only on the client.
	/// </summary>
	[JsonIgnore] public string? OpponentPhotoUri { get; set; }
	/// <summary>
	/// Cols comes first, so Cols 15 and Rows 10 give "15x10".
	/// </summary>
	[JsonIgnore] public string TableSize => $"{Cols}x{Rows}";
	[JsonIgnore] public bool GameOpened { get; set; }
}
