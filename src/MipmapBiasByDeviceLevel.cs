/*
 * Sets a renderer's main-texture mip bias from the device tier on Awake, then removes itself so it
 * runs once per object. Because it changes the shared material's texture, every user of that
 * texture gets the new bias.
 */
using UnityEngine;

public class MipmapBiasByDeviceLevel : MonoBehaviour
{
    public int high_mipmapbias = 0;
    public int medium_mipmapbias = 1;
    public int low_mipmapbias = 2;

    void Awake()
    {
        Renderer render = GetComponent<Renderer>();
        if (render != null)
        {
            Material material = render.sharedMaterial;
            if (material != null)
            {
                if (material.mainTexture != null)
                {
                    if (ResMgr.IsHighProfileDevice())
                    {
                        material.mainTexture.mipMapBias = high_mipmapbias;
                    }
                    else if (ResMgr.IsMediumProfileDevice())
                    {
                        material.mainTexture.mipMapBias = medium_mipmapbias;
                    }
                    else
                    {
                        material.mainTexture.mipMapBias = low_mipmapbias;
                    }
                }
                else
                {
                    // Whichever link is missing, renderer, material or texture, an error is logged
                    // with the object name and nothing is changed.
                    Debuger.LogError("MipmapBiasByDeviceLevel No MainTexture: " + name);
                }
            }
            else
            {
                Debuger.LogError("MipmapBiasByDeviceLevel No Material: " + name);
            }
        }
        else
        {
            Debuger.LogError("MipmapBiasByDeviceLevel No MeshRenderer: " + name);
        }
        Destroy(this);
    }
}
