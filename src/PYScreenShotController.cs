/*
 * Renders a camera into an off-screen render texture of fixed size. It reads back the whole image
 * or a centred rectangle of it into a Texture2D. The capture coroutine waits for the end of the
 * frame. Its result destroys and replaces lastScreenshot and is marked unsaved. It then goes first
 * to the per-call callback and then to the OnScreenShotTaken listeners. Other methods load PNG
 * files and write textures as PNG, named by size and local time under persistentDataPath when no
 * name is given.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class PYScreenShotController : Singleton<PYScreenShotController>
{
    public delegate void delegateOnScreenShotTaken(Texture2D tex);
    public delegateOnScreenShotTaken OnScreenShotTaken;

    public Texture2D lastScreenshot;
    private bool lastScreenshotDirty;

	private static string ScreenshotName(int width, int height) 
	{
        // The time has one-second resolution, so two saves of the same size within a second get
        // the same name and the second overwrites the first.
        return string.Format("{0}/screenshot_{1}x{2}_{3}.png", 
								Application.persistentDataPath, 
								width, height, 
								DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	private int resWidth = 1920;
    private int resHeight = 2560;

    private Vector2 textureSize = new Vector2(2048, 2048);

    public void TakeScreenShot(Camera cam, delegateOnScreenShotTaken OnScreenShotReady = null)
    {
        StartCoroutine(ScreenShotHelper(cam, OnScreenShotReady, true));
    }

    public void TakeScreenShot(Camera cam, Vector3 screenPosition, Vector2 size, delegateOnScreenShotTaken OnScreenshotReady = null)
    {
        StartCoroutine(ScreenShotHelper(cam, OnScreenshotReady, false, screenPosition, size));
    }

    private IEnumerator ScreenShotHelper(Camera cam, delegateOnScreenShotTaken OnScreenShotReady, bool isFullScreen, Vector3 position = default(Vector3), Vector2 size = default(Vector2))
    {
        yield return new WaitForEndOfFrame();

        float w = (float)resWidth;
        float h = (float)resHeight;

        float x = 0;
        float y = 0;

        // With 1920x2560 and a 2048 limit: sf 0.75, sh 2048, sw 1536, and k 0.8.
        float sf = w / h;

        float sh = Mathf.Min(h, textureSize.y);
        float sw = sh * sf;

        float k = sh / h;

        // position and size are given in the resWidth by resHeight space and scaled by k into
        // render-texture pixels.
        size *= k;
        position *= k;

        if (!isFullScreen)
        {
            var p = position;

            var bl = p - new Vector3(size.x, size.y) / 2.0f;
            var tr = p + new Vector3(size.x, size.y) / 2.0f;

            var x1 = bl.x;
            var x2 = tr.x;

            var y1 = bl.y;
            var y2 = tr.y;

            // The casts truncate the rectangle size to whole pixels.
            w = (int)(x2 - x1);
            h = (int)(y2 - y1);

            // position is measured from the centre, so half the render size is added. For example,
            // position (0,0) and size (500,500) become a 400x400 read starting at (568,824).
            x = (int)x1 + sw/2.0f;
            y = (int)y1 + sh/2.0f;
        }
        else
        {
            // The full screen is the whole render texture.
            w = sw;
            h = sh;
        }

        // The render texture is always sw by sh with a 24-bit depth buffer, whatever the screen
        // size.
        RenderTexture rt = new RenderTexture((int)sw, (int)sh, 24);
        RenderTexture.active = rt;

        cam.targetTexture = rt;
        cam.Render();

        Texture2D texture = new Texture2D((int)w, (int)h, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, which is why rt was made active before
        // rendering. x and y are render-texture pixels from the bottom-left.
        texture.ReadPixels(new Rect(x, y, w, h), 0, 0);
        texture.Apply();

        // Clearing both links sends the camera back to the screen before rt is destroyed.
        RenderTexture.active = null;
        cam.targetTexture = null;

        GameObject.Destroy(rt);

        if (lastScreenshot)
        {
            GameObject.Destroy(lastScreenshot);
        }

        lastScreenshot = texture;
        // The dirty flag lets SaveLastScreenshotToDisk write each capture at most once.
        lastScreenshotDirty = true;

        if(OnScreenShotReady != null)
        {
            OnScreenShotReady(texture);
            OnScreenShotReady = null;
        }

        if (OnScreenShotTaken != null)
        {
            OnScreenShotTaken(texture);
        }
    }

    public Texture2D GetScreenshot(string filename)
    {
        if(File.Exists(filename))
        {
            var fileData = File.ReadAllBytes(filename);
            // 2x2 is only a starting size; LoadImage resizes the texture to the image it decodes.
            // A missing file returns null.
            var tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);

            return tex;
        }

        return null;
    }

    public void SaveLastScreenshotToDisk(string filename)
    {
        if (lastScreenshotDirty)
        {
            SaveScreenshotToDisk(lastScreenshot, filename);
            lastScreenshotDirty = false;
        }
    }

    public void SaveScreenshotToDisk(Texture2D tex, string filename = null)
    {
        if(string.IsNullOrEmpty(filename))
        {
            filename = ScreenshotName(tex.width, tex.height);
        }

        byte[] bytes = tex.EncodeToPNG();
        // WriteAllBytes replaces any existing file of that name.
        File.WriteAllBytes(filename, bytes);

        Debug.Log(string.Format("Took screenshot to: {0}", filename));
    }
}
