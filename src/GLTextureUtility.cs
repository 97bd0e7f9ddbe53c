/*
 * Queues textured screen-space quads during a frame and draws them with immediate-mode GL after
 * the camera renders. Static DrawTexture calls find or create a single component instance, which
 * appends each quad to a draw session. Consecutive calls with the same texture share one session,
 * while a change of texture starts a new one. In OnPostRender the sessions are drawn in the order
 * they were added, each using one material per texture cached in a static dictionary, and then the
 * queue is reset. Rect positions are in pixels from the top-left of the screen, and source rects
 * are in UV units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GLTextureUtility : MonoBehaviour {

    public class GLTextureDrawSession {

        /// <summary>
        /// Built once from the inline shader source and shared by every session, which clones it
        /// per texture.
        /// </summary>
        private static Material origionalMaterial;

        public int textureID;
        public Texture2D texture;
        public GLTextureDrawElement[] elements;
        /// <summary>
        /// Number of filled slots in elements; the array is kept longer than this so the next write
        /// always fits.
        /// </summary>
        public int elementsCount;

        private Material _mat;
        /// <summary>
        /// Checks the static cache by textureID first; only on a miss does it clone the original
        /// material, bind this texture to _MainTex and store the clone, so later sessions for the
        /// same texture reuse it.
        /// </summary>
        public Material mat {
            get {
                if ( _mat == null ) {
                    if ( materialPerTexture.ContainsKey( textureID ) ) {
                        _mat = materialPerTexture[ textureID ];
                    } else {

                        // create origional material once.
                        if (origionalMaterial == null) {
                            string mShader = "Shader \"Unlit/Transparent\" { Properties { _MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {} } SubShader { Tags {\"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\"} LOD 100 ZWrite Off Blend SrcAlpha OneMinusSrcAlpha  Pass { Lighting Off BindChannels { Bind \"Vertex\", vertex Bind \"Color\", color Bind \"TexCoord\", texcoord } SetTexture [_MainTex] { combine texture * primary }  } } }";
                            origionalMaterial = new Material( mShader );
                        }

                        _mat = (Material)Object.Instantiate( origionalMaterial );
                        _mat.SetTexture( "_MainTex", texture );
                        
                        materialPerTexture.Add( textureID, _mat );
                    }
                }
                return _mat;
            }
        }
        
        static Dictionary<int, Material> materialPerTexture = new Dictionary<int, Material>();
        
        /// <summary>
        /// Clears the texture, material and ID; the slot is overwritten by a fresh session object
        /// when it is next used.
        /// </summary>
        public void Dispose() {
            texture = null;
            _mat = null;
            textureID = 0;
        }
    }
    
    public struct GLTextureDrawElement {
        public Rect rect;
        public Rect sourceRect;
        public Vector2 pivot;
        public float rotation;
        public Color color;
    }
    
    /// <summary>
    /// Copied into each element when it is added, so changing it affects only later DrawTexture
    /// calls.
    /// </summary>
    public static Color color = Color.white;
    public static float depth;

    /// <summary>
    /// Starting capacities and growth steps for the session array and for each session's element
    /// array.
    /// </summary>
    public int dataSessionStartSize = 100;
    public int dataSessionIncrement = 20;
    public int dataElementsStartSize = 100;
    public int dataElementsIncrement = 20;
    
    public bool isEnabled = true;
    
    static GLTextureUtility helper;
    
    GLTextureDrawSession[] drawSessions;
    int drawSessionsCount;
    int currentTextureID;


    /////////////////////
    // public methods //
    ///////////////////

    public static void DrawTexture( Rect rect, Rect sourceRect, Texture2D texture ) {
        InitHelper();
        helper.AddTextureData( ref rect, ref sourceRect, texture );
    }
    
    public static void DrawTexture( Rect rect, Texture2D texture ) {
        InitHelper();
        // The full 0..1 UV rect draws the whole texture.
        Rect uvrect = new Rect( 0f, 0f, 1f, 1f );
        helper.AddTextureData( ref rect, ref uvrect, texture );
    }



    //////////////////////
    // private methods //
    ////////////////////

    static void InitHelper() {
        if ( helper == null ) {
            helper = (GLTextureUtility)FindObjectOfType( typeof( GLTextureUtility ) );
            if ( helper == null ) {
                // Attached to the main camera so that its OnPostRender runs after that camera
                // renders.
                helper = Camera.main.gameObject.AddComponent<GLTextureUtility>();
            }
        }
    }

    void Awake () {
        // The session array must exist before AddTextureData runs.
        drawSessions = new GLTextureDrawSession[ dataSessionStartSize ];
    }
	
    public void AddTextureData( ref Rect rect, ref Rect sourceRect, Texture2D texture ) {
        int id = texture.GetInstanceID();
        
        GLTextureDrawSession drawSession = null;
        
        // A new session starts when none is queued yet or the texture differs from the last one;
        // textures A, A, B, A give three sessions: A with two elements, then B, then A.
        if (drawSessionsCount == 0 || currentTextureID != id) {
            drawSession = new GLTextureDrawSession();
            drawSession.texture = texture;
            drawSession.textureID = id;
            drawSession.elements = new GLTextureDrawElement[ dataElementsStartSize ];
            
            drawSessions[ drawSessionsCount ] = drawSession;
            drawSessionsCount++;
            
            // Growing once the count reaches the length keeps the next write index in bounds; with
            // a start size of 100 and an increment of 20, adding the 100th session resizes the
            // array to 120.
            if (drawSessionsCount >= drawSessions.Length) {
                System.Array.Resize( ref drawSessions, drawSessionsCount+dataSessionIncrement );
            }
            
        } else {
            drawSession = drawSessions[ drawSessionsCount-1 ];
        }
        
        currentTextureID = id;
        
        GLTextureDrawElement drawElement;
        drawElement = new GLTextureDrawElement();
        drawElement.rect = rect;
        drawElement.sourceRect = sourceRect;
        drawElement.color = color;

        drawSession.elements[ drawSession.elementsCount ] = drawElement;
        drawSession.elementsCount++;
        if (drawSession.elementsCount >= drawSession.elements.Length) {
            System.Array.Resize( ref drawSession.elements, drawSession.elementsCount+dataElementsIncrement ); 
        }
    }
    
    void OnPostRender() {
        // Drawing happens only on repaint events, or when no GUI event is current.
        if (Event.current != null && Event.current.type != EventType.Repaint) return;
        
        if (isEnabled && drawSessionsCount > 0) {
            DrawQuad();
            int i = drawSessionsCount;
            // Sessions are released, and the count is reset so the next frame reuses slots from
            // zero.
            while( --i > -1 ) {
                drawSessions[i].Dispose();
            }
            drawSessionsCount = 0;
        }
    }
    
    void DrawQuad() {

        GL.PushMatrix();
        // Maps 0..1 in x and y to the screen, with the origin at the bottom-left.
        GL.LoadOrtho();
        
        for (int i = 0; i < drawSessionsCount; i++) {
            GLTextureDrawSession session = drawSessions[i];
            
            session.mat.SetPass( 0 );
            
            GL.Begin(GL.QUADS);

            int len = session.elementsCount;
            
            // Within a session, elements are drawn from the last added to the first.
            while( --len > -1 ) {
                GLTextureDrawElement element = session.elements[ len ];
                GL.Color( element.color );

                // vert corner 1
                float x = element.rect.x / Screen.width;
                // Flips from top-left pixels to bottom-up ortho space: rect.y 0 on a 600-pixel
                // screen gives y 1, and a height of 60 gives y2 0.9.
                float y = 1f - element.rect.y / Screen.height;
                
                // vert corner 2
                float x2 = x + element.rect.width / Screen.width;
                float y2 = y - element.rect.height / Screen.height;
                
                // uv corner 1
                float uvx1 = element.sourceRect.xMin;
                float uvy1 = element.sourceRect.yMin;
                
                // uv corner 2
                float uvx2 = element.sourceRect.xMax;
                float uvy2 = element.sourceRect.yMax;
                

                // Vertices go bottom-left, top-left, top-right, bottom-right; yMin is paired with
                // the lower edge, so sourceRect is read in bottom-up UV space.
                GL.TexCoord( new Vector3( uvx1, uvy1, 0 ) );
                GL.Vertex3( x, y2, 0 );

                GL.TexCoord( new Vector3( uvx1, uvy2, 0 ) );
                GL.Vertex3( x, y, 0 );
                
                GL.TexCoord( new Vector3( uvx2, uvy2, 0 ) );
                GL.Vertex3( x2, y, 0 );
                
                GL.TexCoord( new Vector3( uvx2, uvy1, 0 ) );
                GL.Vertex3( x2, y2, 0 );
            }
            
            GL.End();
        }
        
        GL.PopMatrix();
        GL.LoadIdentity();
    }
}
