/*
 * Caches assets loaded from Resources with a reference count per name, and keeps downloaded or
 * file-loaded asset bundles by their url. Each LoadResource of a cached name adds a reference that
 * UnLoadResource takes away, and the asset is unloaded when the last one goes. Bundles are added
 * by LoadAssetBundle or CreateAssetBundle, read with GetAssetBundle and freed with
 * UnloadAssetBundle.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResourcesMgr
{
    private struct ResourceInfo
    {
        public Object resource;
        public int references;
    }

    #region 리소스 로드 언로드
    static Dictionary<string, ResourceInfo> resources = new Dictionary<string, ResourceInfo>();
    static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    public static Object LoadResource(string resourceName)
    {
        ResourceInfo data = new ResourceInfo();
        
        if (resources.ContainsKey(resourceName))
        {
            data = resources[resourceName];
            data.references++;
            resources[resourceName] = data;
        }
        else
        {
            Object obj = Resources.Load(resourceName);

            if(obj != null)
            {
                // GameObject assets are returned without caching or counting, so UnLoadResource on
                // their name does nothing.
                if (obj.GetType() == typeof(GameObject))
                {
                    return obj;
                }
                else
                {
                    data = new ResourceInfo();
                    data.resource = obj;
                    data.references = 1;                   
                    resources.Add(resourceName, data);
                }
            }
            else
            {
                return null;
            }
        }

        return data.resource;
    }

    public static void UnLoadResource(string resourceName)
    {
        if (resources.ContainsKey(resourceName))
        {
            ResourceInfo data = resources[resourceName];

            // Two loads give a count of 2: the first unload makes it 1, and the second unloads the
            // asset and drops the entry.
            if (data.references > 1)
            {
                data.references--;
                resources[resourceName] = data;
            }
            else
            {
                Resources.UnloadAsset(data.resource);
                resources.Remove(resourceName);
            }
        }
    }

    public static void UnLoadAll()
    {
        // Keys are copied first because UnLoadResource removes entries, and changing the
        // dictionary while enumerating it would throw.
        List<string> keys = new List<string>();

        foreach (KeyValuePair<string, ResourceInfo> resource in resources)
        {
            keys.Add(resource.Key);
        }

        for (int i = 0, Max = keys.Count; i < Max; ++i)
        {
            string resource_name = keys[i];

            UnLoadResource(resource_name);
        }

        // The loop unloads each name once, so entries with several references only lose one there
        // and are dropped here without UnloadAsset; UnloadUnusedAssets then frees what nothing
        // references.
        resources.Clear();

        Resources.UnloadUnusedAssets();

        System.GC.Collect();
    }

    /// <summary>
    /// Coroutine: run it with StartCoroutine and wait for it to end before calling GetAssetBundle;
    /// on a download error or a missing bundle nothing is stored.
    /// </summary>
    public static IEnumerator LoadAssetBundle(string url)
    {
        if (bundles.ContainsKey(url) == false)
        {
            WWW www = new WWW(url);

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
                yield break;

            AssetBundle bundle = www.assetBundle;

            if (bundle == null)
                yield break;

            bundles.Add(url, bundle);

            yield break;
        }
    }

    public static void CreateAssetBundle(string url)
    {
        if (bundles.ContainsKey(url) == false)
        {
            // Here url is a local file path; the whole file is read synchronously into memory
            // before the bundle is built.
            FileStream fs = File.Open(url, FileMode.Open);
            int len = (int)fs.Length;

            byte[] bs = new byte[len];

            fs.Read(bs, 0, len);

            fs.Close();

            AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(bs);

            if (bundle == null)
                return;

            bundles.Add(url, bundle);
        }
    }

    public static Object[] GetAssetBundle(string url)
    {
        if (bundles.ContainsKey(url))
        {
            return bundles[url].LoadAll();
        }

        return null;
    }

    public static void UnloadAssetBundle(string url)
    {
        AssetBundle bundle = null;

        if (bundles.TryGetValue(url, out bundle))
        {
            // Unload(true) also destroys objects already loaded from the bundle.
            bundle.Unload(true);
            bundles.Remove(url);
        }
    }
    #endregion
}
