/*
 * Holds the shared name strings for board items, movable item buttons and tile backgrounds.
 */
namespace ELNEVAN.TripleMatchingLegend.Config
{
    class ConstConfig
    {
        public const string ITEM_NAME = "item";
        public const string MOVE_ITEM_NAME = "btn_item";
        public const string TILE_BG = "tile";
    }
}
