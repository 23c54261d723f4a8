// Stand-ins for plug-ins whose namespaces the scripts import but whose members none of them call:
// the Facebook SDK, FairyGUI and TinyJSON.
namespace Facebook.Unity
{
}

namespace FairyGUI
{
}

namespace TinyJSON
{
}
