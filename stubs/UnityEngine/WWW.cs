// Stand-in for the Unity engine: WWW loads file:// and http(s):// URLs for real; an AssetBundle opens from
// an existing file and hands out the assets that the host registered under their names.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> download;
        private readonly bool isBundle;
        private byte[] result;
        private string failure;
        private bool finished;
        private AssetBundle bundle;

        public WWW(string url) : this(url, false)
        {
        }

        private WWW(string url, bool isBundle)
        {
            this.url = url;
            this.isBundle = isBundle;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                download = client.GetByteArrayAsync(url);
                return;
            }
            try
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                result = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                failure = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
            }
            finished = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // Ignores version and keeps no cache, so each call starts a fresh load. Unity reuses a
            // bundle that is already cached under the same version.
            return new WWW(url, true);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (!finished && download.IsCompleted)
                {
                    if (download.IsFaulted || download.IsCanceled)
                    {
                        failure = download.Exception != null ? download.Exception.GetBaseException().Message : "canceled";
                    }
                    else
                    {
                        result = download.Result;
                    }
                    finished = true;
                }
                return finished;
            }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone && result != null ? result : new byte[0]; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isBundle && isDone && failure == null)
                {
                    bundle = new AssetBundle { name = url };
                }
                return bundle;
            }
        }

        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        public Object LoadAsset(string assetName)
        {
            return Engine.FindAsset(assetName);
        }

        /// <summary>
        /// Does nothing. Unity's Unload frees the bundle's data and, with true, also destroys the
        /// assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
