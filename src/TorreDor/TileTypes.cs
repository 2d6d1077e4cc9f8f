/*
 * Names for board tile kinds as item types. None is the type of an empty cover slot, so a cell
 * whose cover has type None carries no cover.
 */
namespace TorreDor
{
    public static class TileTypes
    {
        public const ItemTypeId None = ItemTypeId.None;
    }
}
