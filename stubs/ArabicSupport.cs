// Stand-in for the Arabic text support package: HUDScript imports its namespace and uses none of
// its types, so the namespace is declared empty.
namespace ArabicSupport {
}
