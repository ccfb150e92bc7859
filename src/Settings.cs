/*
 * Shared, writable defaults: screen size in pixels, the font name, and the server address and
 * port.
 */
namespace Client
{
    public static class Settings
    {
        public static int ScreenWidth = 1024, ScreenHeight = 768;
        public static string FontName = "Arial";
        public static string IPAddress = "127.0.0.1";
        public static int Port = 7000;
    }
}
