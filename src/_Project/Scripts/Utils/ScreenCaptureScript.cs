/*
 * Editor tool: the Capture context-menu entry waits three seconds, then renders the assigned
 * camera into a 4096 by 2304 texture. It saves the result as a PNG in the _Project/Textures folder
 * under the data path.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace _Project.Scripts.Utils
{
    public class ScreenCaptureScript : MonoBehaviour
    {
        [SerializeField]
        private Camera camera;

        [SerializeField]
        private string fileName = "screenshot.png";

        [ContextMenu("Capture")]
        public void Capture()
        {
            StartCoroutine(CaptureScreenIn3Seconds());
        }

        public IEnumerator CaptureScreenIn3Seconds()
        {
            Debug.Log("CaptureScreenIn3Seconds");
            yield return new WaitForSeconds(3);
            
            Debug.Log("CaptureScreenIn3Seconds - 3 seconds passed");

            // The third argument is the depth buffer size in bits.
            RenderTexture renderTexture = new RenderTexture(4096, 2304, 24);
            camera.targetTexture = renderTexture;
            // ReadPixels copies from the active render texture, so it must be set before the read
            // and cleared afterwards.
            RenderTexture.active = renderTexture;

            camera.Render();

            Texture2D screenShot = new Texture2D(4096, 2304);
            screenShot.ReadPixels(new Rect(0, 0, 4096, 2304), 0, 0);

            RenderTexture.active = null;
            // The camera draws to the screen again, and the large textures are freed.
            camera.targetTexture = null;
            Destroy(renderTexture);

            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            // An existing file with the same name is overwritten.
            File.WriteAllBytes(Application.dataPath + "/_Project/Textures/" + fileName, bytes);
        }
    }
}
