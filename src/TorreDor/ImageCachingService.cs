/*
 * Caches images as sprites packed into a shared 1024×1024 RGB atlas texture. It also keeps each
 * image's raw bytes as a .png file under the persistent data path. AddImage compares a hash of the
 * incoming bytes with the cached hash, and only repacks and rewrites the file when they differ.
 * GetImage falls back to the disk copy when an identifier is not in memory. Packing fills rows
 * from left to right; when a new row cannot fit, a fresh atlas is started, and sprites already
 * created keep pointing at the texture they were made on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace TorreDor
{
    public class CachedImage
    {
        public Sprite sprite;
        /// <summary>
        /// This is the ComputeHash value of the bytes last copied into the atlas, and AddImage uses
        /// it to spot changed data.
        /// </summary>
        public int hash;
    }

    public class ImageCachingService : MonoBehaviour, IImageCachingService
    {
        const int ATLAS_WIDTH = 1024;
        const int ATLAS_HEIGHT = 1024;

        //Sprite used for texture nil or loading error
        public Sprite _fallbackSprite;

        private static readonly Vector2 defaultPivot = new Vector2(0.5f, 0.5f);
        private Dictionary<string, CachedImage> _images = new Dictionary<string, CachedImage>();
        private string _dataPath;

        private Texture2D _texture;
        /// <summary>
        /// The next free position in the current atlas, as pixel offsets from its origin.
        /// </summary>
        private float _xoffset = 0;
        private float _yoffset = 0;

        public void Awake()
        {
            _dataPath = Application.persistentDataPath + "/images/";
            if (!Directory.Exists(_dataPath))
            {
                Directory.CreateDirectory(_dataPath);
            }

            CreateTexture();
        }

        private void CreateTexture()
        {
            // RGB24 with no mipmaps, so any transparency in the source images is dropped.
            _texture = new Texture2D(ATLAS_WIDTH, ATLAS_HEIGHT, TextureFormat.RGB24, false);
            _xoffset = 0;
            _yoffset = 0;
        }

        public void AddImage(string id, byte[] data)
        {
            int hash = ComputeHash(data);
            CachedImage image;
            _images.TryGetValue(id, out image);
            // Only images that are new, or whose bytes hash differently, are repacked and written
            // to disk.
            if (image == null || image.hash != hash)
            {
                CopyToAtlas(id, data, image, hash);
                File.WriteAllBytes(GetFilename(id), data);
            }
        }

        private CachedImage CopyToAtlas(string id, byte[] data, CachedImage image, int hash)
        {
            Texture2D src = new Texture2D(4, 4);
            ImageConversion.LoadImage(src, data);

            if (image == null)
            {
                //Find a place to put the new sprite
                if (_xoffset + src.width > _texture.width)
                {
                    // When the image would overflow the current row, the next row starts at the
                    // highest top edge among all cached sprites. For example, with 300-pixel-wide
                    // images, x runs 0, 300, 600, and a fourth image at 900 would exceed 1024, so
                    // it wraps.
                    foreach (CachedImage cachedimage in _images.Values)
                    {
                        float height = cachedimage.sprite.rect.y + cachedimage.sprite.rect.height;
                        if (height > _yoffset)
                        {
                            _yoffset = height;
                        }
                    }

                    _xoffset = 0;
                }

                // If the image does not fit vertically either, a new atlas is created, and
                // CreateTexture resets both offsets to 0.
                if (_yoffset + src.height > _texture.height)
                {
                    CreateTexture();
                }

                //Create a new sprite for the new position
                Rect rect = new Rect(_xoffset, _yoffset, src.width, src.height);
                Sprite sprite = Sprite.Create(_texture, rect, defaultPivot);

                _xoffset += src.width;
                image = _images[id] = new CachedImage { sprite = sprite };
            }

            // An existing image is redrawn into the rectangle it already has.
            image.hash = hash;
            Color[] pixels = src.GetPixels();
            Rect texrect = image.sprite.rect;
            _texture.SetPixels((int)texrect.x, (int)texrect.y, (int)texrect.width, (int)texrect.height, pixels);
            // Apply uploads the changed pixels so the sprites show them. The temporary source
            // texture is then destroyed.
            _texture.Apply();
            Destroy(src);


            return image;
        }

        public Sprite GetImage(string id)
        {
            CachedImage image;
            if (!_images.TryGetValue(id, out image))
            {
                string name = GetFilename(id);
                if (File.Exists(name))
                {
                    var data = File.ReadAllBytes(name);
                    int hash = ComputeHash(data);
                    image = CopyToAtlas(id, data, null, hash);
                }
            }

            if (image == null)
            {
                return null;
            }
            return image.sprite;
        }

        public Sprite GetFallbackPicture() {
            return _fallbackSprite;
        }

        public bool HasImage(string id)
        {
            // Returns true for an image that exists only on disk, without loading it.
            return _images.ContainsKey(id) || File.Exists(GetFilename(id));
        }

        private string GetFilename(string id)
        {
            return string.Format("{0}{1}.png", _dataPath, id);
        }

        /// <summary>
        /// Computes 32-bit FNV-1a over the bytes, with unchecked wrap-around, and then applies
        /// extra shift-and-add mixing to spread the bits.
        /// </summary>
        public static int ComputeHash(byte[] data)
        {
            int hash = unchecked((int)2166136261);
            for (int i = 0; i < data.Length; ++i)
            {
                hash = (hash ^ data[i]) * 16777619;
            }
            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;
            return hash;
        }

        public void Clear()
        {
            // The in-memory map is dropped, but the files on disk remain, so GetImage can reload
            // them into the new atlas.
            _images.Clear();
            CreateTexture();
        }
    }
}
