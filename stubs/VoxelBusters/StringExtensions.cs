// Stand-in for the native plugins' string helpers (VoxelBusters.Utility) that the game calls on error texts.
namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        /// <summary>The text itself, or "NULL" when there is none.</summary>
        public static string GetPrintableString(this string text)
        {
            return text ?? "NULL";
        }
    }
}
