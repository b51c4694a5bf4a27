/*
 * Maps each board type to its label, such as "5x5"; any unlisted value gives "15x15".
 */
using Contracts.Enums;

namespace Contracts.Extensions;

public static class GameTypeExtensions
{
	public static string ConvertToString(this GameType gameType) => gameType switch
	{
		GameType.ThreeXThree => "3x3",
		GameType.FiveXFive => "5x5",
		GameType.TenXTen => "10x10",
		_ => "15x15"
	};
}
