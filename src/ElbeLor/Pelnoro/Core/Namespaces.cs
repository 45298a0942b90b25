// Namespaces that the game imports without using anything from them yet.
namespace ElbeLor.Pelnoro.Core.Layout
{
}

namespace ElbeLor.Pelnoro.Core.Level
{
}
