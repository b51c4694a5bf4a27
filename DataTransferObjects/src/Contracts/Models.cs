/*
 * Shared game data: a board cell, one recorded move, the board rules a player asks for, and the
 * emoji choices for each stone. GameRules turns a settings label back into a board type by
 * comparing it with each type's label.
 */
using Contracts.Enums;
using Contracts.Extensions;

namespace Contracts;

public class Coordinate
{
	public Coordinate(byte row, byte col)
	{
		Row = row;
		Col = col;
	}

	public byte Row { get; set; }
	public byte Col { get; set; }
}

public class MoveInfo
{
	public int MoveNumber { get; set; }
	public Coordinate Coordinate { get; set; }
	public Stone Stone { get; set; }
	public DateTimeOffset DateCreated { get; set; }
}

/// <summary>
/// The board a player asks for; no GameType means any board.
/// </summary>
public class GameRules
{
	public GameType? GameType { get; set; }

	public static GameRules GetRulesFromUserSettings(string settings)
	{
		foreach (GameType type in Enum.GetValues<GameType>())
		{
			if (type.ConvertToString() == settings)
			{
				return new GameRules { GameType = type };
			}
		}
		// A label that matches no type, such as "7x7" or null, gives rules with no board type.
		return new GameRules();
	}

	public override string ToString() => GameType?.ConvertToString() ?? "";
}

public static class EmojiStones
{
	public static readonly List<string> XStones = new() { "❌", "✖️", "🔥", "⭐️", "🍀", "🐶", "🍎", "⚡️" };
	public static readonly List<string> OStones = new() { "⭕️", "🟢", "💧", "🌙", "🌸", "🐱", "🍩", "❄️" };
}
