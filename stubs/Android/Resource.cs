// Stand-in for the Resource class that the Android build generates from the app's resources.
public partial class Resource
{
    public partial class Drawable
    {
        public const int ic_launcher_foreground = 0x7F080000;
    }
}
