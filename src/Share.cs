/*
 * Prepares an image and shares it through NativeShare.Share. On Start, Save copies a texture from
 * Resources into a PNG in the parent folder of persistentDataPath; it does this only once, because
 * an existing file is kept. The share methods wait for that file before handing it over. A second
 * route, GetScreenshot, captures the screen, writes it under persistentDataPath itself and shares
 * that file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Share : MonoBehaviour {
    public string ScreenshotName = "Screenshot.png";

    public void Start() {
        Save();
    }

    public void Save() {
        string path = pathForDocumentsFile(ScreenshotName);
        if (File.Exists(path)) {
            return;
        }
        // Copied into a new RGBA32 texture, so the PNG is encoded from a plain uncompressed copy.
        Texture2D SavedTexture = Resources.Load("screenshot") as Texture2D;
        Texture2D tmpTexture = new Texture2D(SavedTexture.width, SavedTexture.height, TextureFormat.RGBA32, false);
        tmpTexture.SetPixels(SaveTextureAsPNG(SavedTexture));
        tmpTexture.Apply();
        var bytes = tmpTexture.EncodeToPNG();
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// Returns the pixels rather than saving anything. GetPixels throws UnityException for a
    /// texture that is not marked readable. In that case the fallback draws the texture into a
    /// temporary RenderTexture with point filtering, so pixels are not blended, and reads them back
    /// through a throwaway texture.
    /// </summary>
    static public Color[] SaveTextureAsPNG(Texture2D img) {
        Color[] colors = null;
        try {
            colors = img.GetPixels();
        }
        catch (UnityException) {
            img.filterMode = FilterMode.Point;
            RenderTexture rt = RenderTexture.GetTemporary(img.width, img.height);
            rt.filterMode = FilterMode.Point;
            RenderTexture.active = rt;
            Graphics.Blit(img, rt);
            Texture2D nReadable = new Texture2D(img.width, img.height);
            nReadable.ReadPixels(new Rect(0, 0, img.width, img.height), 0, 0);
            nReadable.Apply();
            // Resets the active render target and returns the temporary texture to the pool before
            // the pixels are returned.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt);
            colors = nReadable.GetPixels();
            Destroy(nReadable);
        }
        return colors;
    }

    public string pathForDocumentsFile(string filename) {
        string path = Application.persistentDataPath;
        // Drops the last folder, so a path ending in /a/b/files becomes /a/b, and the file goes
        // there.
        path = path.Substring(0, path.LastIndexOf('/'));
        return Path.Combine(path, filename);
    }

    public void ShareScreenshotWithText(string text) {
        string screenShotPath = pathForDocumentsFile(ScreenshotName);
        
        StartCoroutine(delayedShare(screenShotPath, text));
    }

    private IEnumerator delayedShare(string screenShotPath, string text) {
        // Polls every 0.05 s until Save has written the file, so sharing early does not hand over
        // a path with no file behind it.
        while (!File.Exists(screenShotPath)) {
            yield return new WaitForSeconds(0.05f);
        }

        string url = " - http://link.example/game";

        text += url;

        NativeShare.Share(text, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
    }

    private float width { get { return Screen.width; } }
    private float height { get { return Screen.height; } }

    public void Screenshot()
    {
        // Shares the copy that Save writes, as the build holds no file under Resources.
        string stage = pathForDocumentsFile(ScreenshotName);
        NativeShare_Image(stage);
    }

    public IEnumerator GetScreenshot()
    {
        // Waits until the frame has been rendered, since ReadPixels copies from the current render
        // target.
        yield return new WaitForEndOfFrame();

        Texture2D screenshot = new Texture2D((int)width, (int)height, TextureFormat.ARGB32, false);
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshot.Apply();
        Save_Screenshot(screenshot);
    }

    void Save_Screenshot(Texture2D screenshot)
    {
        // Written straight into persistentDataPath, not into the parent folder that
        // pathForDocumentsFile uses.
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;

        File.WriteAllBytes(screenShotPath, screenshot.EncodeToPNG());
        Debug.Log(11);
        // Share it 
        StartCoroutine(DelayedShare_Image(screenShotPath));
    }

    public void Clear_SavedScreenShots()
    {
        string screenShotPath = Application.persistentDataPath;

        DirectoryInfo dir = new DirectoryInfo(screenShotPath);
        // GetFiles with a pattern searches only the top folder, so the PNG that Save writes in the
        // parent folder is not deleted.
        FileInfo[] info = dir.GetFiles("*.png");
        foreach (FileInfo f in info)
        {
            File.Delete(f.FullName);
        }
    }

    IEnumerator DelayedShare_Image(string screenShotPath)
    {
        // Wait for the screenshot to be saved
        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.05f);
        }

        Debug.Log(22);
        NativeShare_Image(screenShotPath);
    }

    void NativeShare_Image(string screenShotPath)
    {
        string title = "Stunning Galaxy Game!";
        string text = string.Empty;
        string url = "http://link.example/game";

        string subject = "Pluto's Journey";
        NativeShare.Share(title, screenShotPath, url, text, "image/png", true, subject);
    }
}
