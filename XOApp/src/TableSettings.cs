/*
 * Maps a board's row count to the cell size and font size used to draw the table, and picks the
 * text shown for a move's stone.
 */
using Contracts;

using Contracts.Enums;

using Microsoft.Maui.Graphics.Text;

namespace XOApp;
public static class TableSettings
{
    public static double GetCellSize(int rowsCount)
    {
        // Only 3, 5, 10 and 15 rows have a size; any other count yields 0, so 4 rows gives a
        // zero-size cell.
        return rowsCount switch
        {
            3 => 100,
            5 => 75,
            10 => 40,
            15 => 35,
            _ => 0
        };
    }

    internal static double GetFontSize(int rowsCount)
    {
        // Android gets a 4-point smaller font for 5, 10 and 15 rows, so 10 rows gives 18 instead
        // of 22.
        return rowsCount switch
        {
            3 => 34,
            5 => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? 28 : 32,
            10 => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? 18 : 22,
            15 => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? 16 : 20,
            _ => 0
        };
    }

    internal static string GetStone(MoveInfo move, string xStone, string oStone)
    {
        // Any stone other than X or O shows an empty string.
        return move.Stone switch
        {
            Stone.X => xStone,
            Stone.O => oStone,
            _ => ""
        };
    }
}
