// Stand-in for the Unity engine: iOS device kinds, of which the game only names the type.
namespace UnityEngine.iOS
{
    public enum DeviceGeneration
    {
        Unknown
    }
}
