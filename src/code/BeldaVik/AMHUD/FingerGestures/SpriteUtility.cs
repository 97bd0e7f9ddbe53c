/*
 * Renders one SpriteRenderer into a RenderTexture through a private orthographic camera, far from
 * the rest of the scene. Awake moves the helper away from the origin, gives the camera a mask that
 * sees only the SpriteRenderer layer, and takes that layer out of the main camera. SetTargetSprite
 * then places the sprite just in front of this camera, fits the camera height to the sprite, and
 * binds a RenderTexture of the requested size. After the first call, GetCurrentFrame keeps the
 * camera enabled only while an Animation under the sprite is playing. Update discards the texture
 * contents each frame.
 */
using UnityEngine;

public class SpriteUtilityHelper : MonoBehaviour
{
	/// <summary>
	/// A large x offset keeps the sprite and camera apart from ordinary scene content.
	/// </summary>
	private 	Vector3					camPos 			= new Vector3( 10000, 0 , 0 );
    private     Camera                  renderCam;
    private     LayerMask               spriteRenderMask;
    private     int                     spriteRenderLayer;
    
    private     RenderTexture           canvas;
    
    private     SpriteRenderer          sprite;
    
    private bool isFirstFrame = true;
    private bool isFirstRender = true;
    
	void Awake()
    {
        transform.position = camPos;

        // The mask feeds the camera's cullingMask. The layer index is assigned to the target
        // sprite's GameObject.
        spriteRenderMask    = PhysicsHelper.NameToLayerMask(new string[]{"SpriteRenderer"});
        spriteRenderLayer   = PhysicsHelper.NameToLayer("SpriteRenderer");

        renderCam = gameObject.AddComponent<Camera>();
        renderCam.enabled = false;
        
        renderCam.cullingMask           = (int)spriteRenderMask;
        renderCam.isOrthoGraphic        = true;
        renderCam.clearFlags            = CameraClearFlags.SolidColor;
        
        renderCam.backgroundColor       = Color.clear;
        
        Camera mainCam                  = Camera.main;
        
        // XOR only clears the bits when all of them are already set. The guard stops XOR from
        // adding the layer to a main camera that lacks it.
        if(mainCam!= null && (mainCam.cullingMask & (int)spriteRenderMask) == (int)spriteRenderMask)
        {
            mainCam.cullingMask = mainCam.cullingMask ^ (int)spriteRenderMask;
        }
    }
    
    public void SetActive(bool state)
    {
        if(renderCam != null)
        {
            renderCam.enabled = state;    
        }
        
    }

    /// <summary>
    /// Destroy(sprite) removes the SpriteRenderer component that was handed to SetTargetSprite, not
    /// its GameObject.
    /// </summary>
    void OnDestroy()
    {
        if(canvas != null)
        {
            Destroy(canvas);
        }
        
        if(sprite != null)
        {
            Destroy(sprite);
        }
    }
    
    void Update()
    {
        if(canvas != null)
        {
            canvas.DiscardContents();
        }
    }
    
    public void SetTargetSprite(SpriteRenderer sprite, int targetWidth, int targetHeight)
    {
        if(sprite == null || renderCam == null) return;
        
        this.sprite = sprite;
        
        // The sprite sits one unit along +z from the camera, which is where a camera with default
        // rotation looks.
        sprite.transform.position = new Vector3(camPos.x, camPos.y, camPos.z) + Vector3.forward;

        if(sprite.sprite != null)
        {
            // unitScaling is texture pixels per world unit, and orthographicSize is half the view
            // height in world units. Example: a 256 px tall rect at 100 px per unit gives 1.28.
            float unitScaling = sprite.sprite.textureRect.width / sprite.bounds.size.x;
        
            renderCam.orthographicSize = sprite.sprite.rect.height / (2 * unitScaling);
            
        }
        
        sprite.gameObject.layer = spriteRenderLayer;
        
        if(canvas == null)
        {
            canvas = new RenderTexture(targetWidth, targetHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        }else
        if(canvas.width != targetWidth || canvas.height != targetHeight)
        {
            Destroy(canvas);
            
            canvas = new RenderTexture(targetWidth, targetHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        }
        
        canvas.DiscardContents();
        
        renderCam.targetTexture = canvas;
    }
    
    public RenderTexture GetCurrentFrame ()
    {
        // The camera renders only when enabled, so a still sprite keeps its last rendered image.
        renderCam.enabled = TestAnimationActivity(sprite);
        
        // The first call returns null because no frame has been rendered into the texture yet.
        if(isFirstRender)
        {
            isFirstRender = false;
            return null;
        }
        else
        {
            return canvas;
        }
    }
    
    private bool TestAnimationActivity (SpriteRenderer sprite)
    {
        // The first check always reports activity, so the sprite is drawn at least once even
        // without animation.
        if(isFirstFrame)
        {
            isFirstFrame = false;
            return true;
        }
        
        if(sprite == null) return false;
        
        Animation[] children = sprite.GetComponentsInChildren<Animation>();
        
        for (int i = 0; i < children.Length; i++)
        {
            Animation anim = children[i];
            
            if(anim.enabled && anim.isPlaying)
            {
                return true;
            }
        }
        
        return false;
    }
}
