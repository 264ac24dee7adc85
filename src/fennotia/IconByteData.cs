/*
 * Holds raw image bytes in public static fields that the whole process shares. None is initialized
 * here, so each field stays null until some code assigns it, and readers must allow for null.
 */
namespace fennotia
{
    public class IconByteData
    {
        public static byte[] LogoImageData;
        public static byte[] UserImageData;
        public static byte[] MailImageData;
        public static byte[] CyvanexImageData;
        public static byte[] AttachmentIcon;
        public static byte[] BiteStopIcon;
        public static byte[] PonticIcon;
        public static byte[] HookInsideIcon;
        public static byte[] HookOutsideIcon;
        public static byte[] ButtonInsideIcon;
        public static byte[] ButtonOutsideIcon;
        public static byte[] ButtonInsideRotatedIcon;
        public static byte[] ButtonOutsideRotatedIcon;
        public static byte[] ExtractionIcon;
    }
}
