// Stand-in for 2D Toolkit's tk2dRuntime.TileMap namespace. The game only imports it; one type is
// declared so the namespace exists in the compiled stand-in.
namespace tk2dRuntime.TileMap
{
    class TileMapNamespaceMarker
    {
    }
}
