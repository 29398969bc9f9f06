// Namespaces that files import ("using Default.UI;", "using Default.Extensions;") but take nothing from.
namespace Default.UI
{
}

namespace Default.Extensions
{
}
