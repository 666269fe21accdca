// Stand-in for the Parse SDK for Unity: the game only imports its namespace.
namespace Parse
{
}
