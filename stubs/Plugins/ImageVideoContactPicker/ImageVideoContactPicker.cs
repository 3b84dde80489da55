// Stand-in for the native gallery picker plug-in (ImageVideoContactPicker with its AndroidPicker, and
// PickerEventListener; global namespace), with only the calls the game's code makes.
// Setting (environment variable, read at each pick):
//   GAME_PICK_IMAGE - the image file the user "picks". A pick raises PickerEventListener.onImageLoad
//                     with that path and the image loaded into a Texture2D on the next frame.
//                     Unset or empty: nothing happens, as when the user backs out of the gallery.
// Cropping is not stood in for: the file is handed over as it is.
using System;
using System.IO;
using UnityEngine;

public class ImageVideoContactPicker
{
    public static class AndroidPicker
    {
        public static void BrowseImage(bool cropping, int aspectX, int aspectY)
        {
            string path = Environment.GetEnvironmentVariable("GAME_PICK_IMAGE");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            EngineLoop.Post(() =>
            {
                if (!File.Exists(path))
                {
                    Debug.LogError("GAME_PICK_IMAGE: no file " + path);
                    return;
                }
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(path));
                PickerEventListener.RaiseImageLoad(path, tex);
            });
        }
    }
}

public class PickerEventListener
{
    public static event Action<string, Texture2D> onImageLoad;

    internal static void RaiseImageLoad(string path, Texture2D tex)
    {
        if (onImageLoad != null)
        {
            onImageLoad(path, tex);
        }
    }
}
