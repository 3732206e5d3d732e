// Stand-in for what a phone's MAUI has and the platform-free MAUI lacks: the named font sizes, the file
// types of the file picker, the reading of a picked file and the action sheet. The platform-free
// FilePickerFileType throws from its type initializer, a picked file cannot be opened, and an action sheet
// waits for a platform that never shows it, so these are patched (Harmony): the file types are a phone's,
// by MIME type, a picked file opens from its path, and the person taps PlatformHost.Device.NextChoice.
using HarmonyLib;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace NordaVo.Platform
{
    /// <summary>
    /// The file picker's file types, by MIME type, and the action sheet.
    /// </summary>
    public static class StandInMaui
    {
        private static readonly Dictionary<string, string> MimeTypes = new()
        {
            ["PlatformImageFileType"] = "image/*",
            ["PlatformPngFileType"] = "image/png",
            ["PlatformJpegFileType"] = "image/jpeg",
            ["PlatformVideoFileType"] = "video/*",
            ["PlatformPdfFileType"] = "application/pdf",
        };

        /// <summary>
        /// Patches the platform methods that create the file types, before anything reads them.
        /// </summary>
        public static void Install()
        {
            var harmony = new Harmony("NordaVo.Platform");
            foreach (string method in MimeTypes.Keys)
            {
                harmony.Patch(AccessTools.Method(typeof(FilePickerFileType), method), prefix: new HarmonyMethod(typeof(StandInMaui), nameof(CreateFileType)));
            }

            harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), prefix: new HarmonyMethod(typeof(StandInMaui), nameof(OpenFile)));
            foreach (string method in new[] { nameof(Page.DisplayActionSheet), nameof(Page.DisplayActionSheetAsync) })
            {
                harmony.Patch(AccessTools.Method(typeof(Page), method, new[] { typeof(string), typeof(string), typeof(string), typeof(Microsoft.Maui.FlowDirection), typeof(string[]) }),
                    prefix: new HarmonyMethod(typeof(StandInMaui), nameof(ShowActionSheet)));
            }
        }

        private static bool ShowActionSheet(string title, string cancel, string[] buttons, ref Task<string> __result)
        {
            StandInDevice.Record($"action sheet {title}: {string.Join(", ", buttons)}");
            __result = Task.FromResult(PlatformHost.Device.NextChoice ?? cancel);
            PlatformHost.Device.NextChoice = null;
            return false;
        }

        private static bool OpenFile(FileBase __instance, ref Task<Stream> __result)
        {
            __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
            return false;
        }

        private static bool CreateFileType(System.Reflection.MethodBase __originalMethod, ref FilePickerFileType __result)
        {
            __result = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { [DevicePlatform.Android] = new[] { MimeTypes[__originalMethod.Name] } });
            return false;
        }
    }

    /// <summary>
    /// The named font sizes of a phone, in units.
    /// </summary>
    public class StandInFontNamedSizeService : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 18,
            NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            NamedSize.Title => 24,
            NamedSize.Header => 96,
            _ => 14,
        };
    }
}
