/*
 * Loads a picture from a URL into either a UI Image or a SpriteRenderer on the same object.
 * Downloaded bytes are kept in the parse manager's userPicCache, keyed by file tag, so later loads
 * with the same tag decode from memory instead of downloading. If the object is inactive when a
 * download is needed, the request is deferred: OnEnable starts it, unless a download is already
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using HM;
using UnityEngine;
using UnityEngine.UI;

public class AsyncImageLoader : MonoBehaviour
{
    public Sprite placeHolder;

    public bool changeMaterial;
    public Material newMat;

    private Image _image;
    private SpriteRenderer _spr;

    private string _url;
    private string _fileTag;

    /// <summary>
    /// Points to the dictionary owned by the parse manager, so every loader reads and writes one
    /// shared cache.
    /// </summary>
    private Dictionary<string, byte[]> _userPicCashe;

    private bool _loadOnEnable;
    private bool _loading;

    private void OnEnable()
    {
        if (_userPicCashe == null)
        {
            _userPicCashe = Toolbox.Instance.parseManager.userPicCache;
        }
        if (_loadOnEnable)
        {
            _loadOnEnable = false;
            if (!_loading)
            {
                // Deferred download requested while the object was inactive. The _loading check
                // stops a second coroutine from starting over one already in flight.
                LoadFromServer();
            }
        }
    }

    public void LoadImage(string url, string fileTag, bool tryCacheFirst = true)
    {
        _userPicCashe = Toolbox.Instance.parseManager.userPicCache;
        SetComponentsRef();

        _url = url;
        _fileTag = fileTag;

        // On a cache hit the bytes are decoded immediately and no request is made. On a miss, the
        // URL is downloaded even if it is empty.
        if (tryCacheFirst)
        {
            if (Toolbox.Instance.parseManager != null)
            {
                if (_userPicCashe.ContainsKey(_fileTag))
                {
                    SetImageFromBytes(_userPicCashe[_fileTag]);
                }
                else
                {
                    LoadFromServer();
                }
            }
        }
        else
        {
            // When the cache is bypassed, an empty URL means nothing is loaded.
            if (!string.IsNullOrEmpty(_url))
            {
                LoadFromServer();
            }
        }
    }

    void LoadFromServer()
    {
        // Coroutines cannot start on an inactive object, so the request is flagged for OnEnable
        // instead.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ImageLoader());
        }
        else
        {
            _loadOnEnable = true;
        }
    }

    IEnumerator ImageLoader()
    {
        _loading = true;
        var wwwObject = new WWW(_url);
        yield return wwwObject;
        _loading = false;

        // An empty response leaves the current image and the cache unchanged. A successful one
        // overwrites any cached bytes for the tag.
        if (wwwObject.isDone && wwwObject.bytes.Length > 0)
        {
            if (!_userPicCashe.ContainsKey(_fileTag))
            {
                _userPicCashe.Add(_fileTag, wwwObject.bytes);
            }
            else
            {
                _userPicCashe[_fileTag] = wwwObject.bytes;
            }

            SetImageFromBytes(wwwObject.bytes);
        }
    }

    void SetComponentsRef()
    {
        // An Image is preferred. The SpriteRenderer is looked up only when no Image exists.
        if (_image == null)
        {
            _image = GetComponent<Image>();
            if (!_image)
            {
                _spr = GetComponent<SpriteRenderer>();   
            }
        }
    }

    void SetImageFromBytes(byte[] bytes)
    {
        // The 4x4 size is replaced by the decoded image's own size. The sprite covers the whole
        // texture with a centred pivot.
        var tex = new Texture2D(4, 4);
        tex.LoadImage(bytes);

        if (_image)
        {
            // The Image is re-enabled and given an override sprite, so the assigned sprite is left
            // intact.
            _image.enabled = true;
            if (changeMaterial)
                _image.material = newMat;
            _image.overrideSprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height),
                new Vector2(0.5f, 0.5f));
        }
        else
        {
            _spr.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height),
                new Vector2(0.5f, 0.5f));
        }
    }
}
