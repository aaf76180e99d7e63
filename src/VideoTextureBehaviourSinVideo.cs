using UnityEngine;
using System;

/// <summary>
/// Draws the camera feed on this object's own mesh instead of Vuforia's built-in background, and
/// sizes the orthographic camera to fit it.
/// </summary>
public class VideoTextureBehaviourSinVideo : MonoBehaviour, IVideoBackgroundEventHandler
{
    #region PUBLIC_MEMBER_VARIABLES
    public Camera m_Camera;
    #endregion PUBLIC_MEMBER_VARIABLES



    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Number of rows/cols (excluding the than 0, right edge and bottom edge)
    /// </summary>
    public int m_NumDivisions = 2;

    private Texture2D mTexture;
    private QCARRenderer.VideoTextureInfo mTextureInfo;
    private ScreenOrientation mScreenOrientation;
    private int mScreenWidth;
    private int mScreenHeight;
    private bool mVideoBgConfigChanged = false;

    #endregion PRIVATE_MEMBER_VARIABLES

    public event Action TextureChanged;

    #region PUBLIC_MEMBER_FUNCTIONS
		
	/// <summary>
	/// Gets the video background texture.
	/// </summary>
	/// <returns>
	/// The texture.
	/// </returns>
	public Texture GetTexture()
	{
	    return mTexture;
	}
	
	
	// Scaling factors, in relation to [1,1] origin
	// The factor will be 1 - (something)
	public float GetScaleFactorX()
	{
	    // The fraction of the texture that holds camera pixels. For example, a 640x480 image in a
	    // 1024x512 texture gives 0.625 horizontally and 0.9375 vertically.
	    return (float)mTextureInfo.imageSize.x / (float)mTextureInfo.textureSize.x;
	}
	
	public float GetScaleFactorY()
	{
	    return (float)mTextureInfo.imageSize.y / (float)mTextureInfo.textureSize.y;
	}


    #endregion PUBLIC_MEMBER_FUNCTIONS



    #region MONOBEHAVIOUR_METHODS

    // Use this for initialization
    void Start()
    {
        // Register this object as an event handler at the QCARBehaviour
        QCARBehaviour behaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));

        if (behaviour)
        {
			behaviour.RegisterVideoBgEventHandler(this);
        }

        // Falls back to the main camera; PositionVideoMesh changes this camera's projection.
        if (m_Camera == null)
        {
            m_Camera = Camera.main;
        }
		
	// Video background has to be disabled.
	// We will be drawing it in the mesh ourselves, so that it
	// can show through the AR content.
	QCARRenderer.Instance.DrawVideoBackground = false;
		
    }
	
	
    // Update is called once per frame
    void Update()
    {
        // If the user changed the orientation
        // we must recompute the dimensions of the Mesh that is rendering the video
        // This must be done inside Update(), because if we do it in the event handler, we will recreate the Texture also, which can only be done in the Main Thread.

        if (mVideoBgConfigChanged && QCARRenderer.Instance.IsVideoBackgroundInfoAvailable())
        {
            // Delete old texture
            if (mTexture != null)
            {
                // Textures are not released by garbage collection, so the old one is destroyed
                // before it is replaced.
                Destroy(mTexture);
            }

            // Create a new one
            CreateAndSetVideoTexture();

            // Store some handy info
            QCARRenderer.VideoTextureInfo info = QCARRenderer.Instance.GetVideoTextureInfo();
            // Must be stored before CreateVideoMesh and PositionVideoMesh, because both read
            // mTextureInfo.
            mTextureInfo = QCARRenderer.Instance.GetVideoTextureInfo();

            Debug.Log("VideoTextureInfo " + info.textureSize.x + " " + info.textureSize.y + " " + info.imageSize.x + " " + info.imageSize.y);

            // Create a new mesh to render the video

            MeshFilter meshFilter = GetComponent<MeshFilter>();

            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            // m_NumDivisions must be at least 2: with 1, numCols - 1 is 0, and the vertex and UV
            // divisions produce NaN or infinity.
            meshFilter.mesh = CreateVideoMesh(m_NumDivisions, m_NumDivisions);

            PositionVideoMesh();

            // Call our listeners (if any)
            if (TextureChanged != null)
            {
                // Raised only after the texture and mesh are replaced, so listeners calling
                // GetTexture get the new texture.
                TextureChanged();
            }

            // Done
            mVideoBgConfigChanged = false;
        }
    }


    void OnDestroy()
    {
		QCARBehaviour behaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
        if (behaviour)
        {
            behaviour.UnregisterVideoBgEventHandler(this);
        }
		
	// Gives background drawing back to Vuforia when this component goes away.
	QCARRenderer.Instance.DrawVideoBackground = true;
	QCARRenderer.Instance.SetVideoBackgroundTexture(null);
    }

    #endregion MONOBEHAVIOUR_METHODS



    #region PRIVATE_METHODS

    /// <summary>
    /// Create a new texture that Vuforia will use as the video background texture
    /// </summary>
    void CreateAndSetVideoTexture()
    {
        // Created empty with RGB565 format and no mipmaps, then assigned to this object's
        // material.
        mTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);

        mTexture.filterMode = FilterMode.Bilinear;
        mTexture.wrapMode = TextureWrapMode.Clamp;

        //para moviles
        gameObject.renderer.material.mainTexture = mTexture;
        QCARRenderer.Instance.SetVideoBackgroundTexture(mTexture);
        
    }
	
	Mesh CreateVideoMesh(int numRows, int numCols)
	{
	    Mesh mesh = new Mesh();
	    // A numRows x numCols grid lying flat in the XZ plane with y = 0. With 2x2, x and z each
	    // run from -1 to 1, and row 0 sits at z = +1.
	    mesh.vertices = new Vector3[numRows * numCols];
		
	    Vector3[] vertices = mesh.vertices;
		
	    // Generate a grid of vertices, starting from [-1,-1]
	    // Right and top will be left dangling at +2 / -2
	    for(int row = 0; row< numRows; row++)
	    {
	        for(int col = 0; col < numCols; col++)
	        {
	            float x = ((float)col /  (float)(numCols - 1)) - 0.5f;
	            float y = 1.0f - ((float)row / ((float)numRows - 1)) - 0.5f; // Top to bottom
				
	            vertices[(row * numCols) + col].x = x * 2.0f;
	            vertices[(row * numCols) + col].y = 0.0f; // To compensate for value in GetSurfaceOrientation...
	            vertices[(row * numCols) + col].z = y * 2.0f;
	        }
	    }
		
	    mesh.vertices = vertices;
		
	    // At each row, advance by 1 and keep making triangles
	    mesh.triangles = new int[numRows * numCols * 2 * 3];
	    int triangleIdxLast = 0;
		
	    // UV to be computed below
	    float UVWidthPct = mTextureInfo.imageSize.x / (float)mTextureInfo.textureSize.x;
	    float UVHeightPct = mTextureInfo.imageSize.y / (float)mTextureInfo.textureSize.y;
		
	    mesh.uv = new Vector2[numRows * numCols];
		
	    int[] triangles = mesh.triangles;
	    Vector2[] uvs = mesh.uv;
		
		// Free for Unity 4
	    QCARBehaviour qcarBehaviour = (QCARBehaviour) FindObjectOfType(typeof(QCARBehaviour));

	    // Neighbouring cells write identical UVs to shared vertices, so the repeated writes agree.
	    for(int row = 0; row < numRows - 1; row++)
	    {
	        for(int col = 0; col < numCols - 1; col++)
	        {
	            int vC = (row * numCols) + col; // Current vertex
	            int vCR = (row * numCols) + col + numCols + 1; // Vertex at right angle
	            int vCD = (row * numCols) + col + numCols; // Vertex below
	            int vCA = (row * numCols) + col + 1; // Vertex after
				
	            // First triangle
	            triangles[triangleIdxLast++] = vC;
	            triangles[triangleIdxLast++] = vCR; // Right angle
	            triangles[triangleIdxLast++] = vCD;
				
	            // Second triangle
	            triangles[triangleIdxLast++] = vCR; // Right angle
	            triangles[triangleIdxLast++] = vC;
	            triangles[triangleIdxLast++] = vCA;
				
	            // UV mapping
	            uvs[vC ] = new Vector2(((float)col) / ((float)(numCols - 1)) * UVWidthPct, ((float)row) / ((float)numRows - 1) * UVHeightPct);
	            uvs[vCR] = new Vector2(((float)(col + 1)) / ((float)(numCols - 1)) * UVWidthPct, ((float)row + 1) / ((float)numRows - 1) * UVHeightPct);
	            uvs[vCD] = new Vector2(((float)col) / ((float)(numCols - 1)) * UVWidthPct, ((float)(row + 1)) / ((float)numRows - 1) * UVHeightPct);
	            uvs[vCA] = new Vector2(((float)(col + 1)) / ((float)(numCols - 1)) * UVWidthPct, ((float)row) / ((float)numRows - 1) * UVHeightPct);

                // Free for Unity 4
                if (qcarBehaviour.VideoBackGroundMirrored)
                {
                    // Mirror if necessary
                    uvs[vC] = new Vector2(UVWidthPct - uvs[vC].x, uvs[vC].y );
                    // Mirroring maps u to UVWidthPct - u, which keeps u inside [0, UVWidthPct].
                    uvs[vCR] = new Vector2(UVWidthPct - uvs[vCR].x, uvs[vCR].y );
                    uvs[vCD] = new Vector2(UVWidthPct - uvs[vCD].x, uvs[vCD].y );
                    uvs[vCA] = new Vector2(UVWidthPct - uvs[vCA].x, uvs[vCA].y );
                }
	        }
	    }
		
	    mesh.triangles = triangles;
	    mesh.uv = uvs;
		
	    // Normals point towards camera
	    mesh.normals = new Vector3[mesh.vertices.Length];
		
	    // Recompute stuff for lighting, physics, etc.
	    mesh.RecalculateNormals();
		
	    return mesh;
	}
	
	/// <summary>
	/// Rotates the video according to the orientation and mirror status, and
	/// scales it to account for the possible toolbar, and the actual resolution.
	/// In addition, we compute here a physical view matrix and an updated
	/// projection matrix that allow the scene to be rendered correctly to match
	/// the camera image, taking aspect ratio, viewport size, and screen orientation
	/// into account.
	/// </summary>
	void PositionVideoMesh()
	{
	    // Cache the screen orientation and size that we used for this
	    mScreenOrientation = QCARRuntimeUtilities.ScreenOrientation;
	    mScreenWidth = Screen.width;
	    mScreenHeight = Screen.height;
		
	    // Video texture is wider than is high.
	    // We need to rotate it 90 degrees to fit a 480x800 (portrait) layout
	    gameObject.transform.localRotation = Quaternion.AngleAxis(270, Vector3.right);

	    switch (mScreenOrientation)
	    {
	        case ScreenOrientation.LandscapeLeft:
	            gameObject.transform.localRotation *= Quaternion.identity;
	            break;
			
	        case ScreenOrientation.Portrait:
	            gameObject.transform.localRotation *= Quaternion.AngleAxis(90, Vector3.up);
	            break;
			
	        case ScreenOrientation.LandscapeRight:
	            gameObject.transform.localRotation *= Quaternion.AngleAxis(180, Vector3.up);
	            break;
			
	        case ScreenOrientation.PortraitUpsideDown:
	            gameObject.transform.localRotation *= Quaternion.AngleAxis(270, Vector3.up);
	            break;
	    }
			
	    // Don't know why it's inverted. Arbitrarily inverted it to make it work
	    gameObject.transform.localScale = new Vector3(
	        1.0f,
	        1.0f,
	        ((1.0f * mTextureInfo.imageSize.y) / (float)mTextureInfo.imageSize.x));
		
	    m_Camera.orthographic = true;

	    float viewportDistance;

	    // Orthographic size is half the visible height. For a portrait 480x800 screen with a
	    // 640x480 image, the screen ratio 0.6 is below the video ratio 0.75, so the image fits
	    // vertically with size 1. For a landscape 800x480 screen, 1.667 is at least 1.333, so it
	    // fits the width with size 0.6.
	    if (ShouldFitWidth())
	    {
	        // Fit horizontally
	        if (QCARRuntimeUtilities.IsPortraitOrientation)
	        {
	            viewportDistance = (float)mTextureInfo.imageSize.y / (float)mTextureInfo.imageSize.x *
	                    ((float)mScreenHeight / (float)mScreenWidth);
	        }
	        else
	        {
	            viewportDistance = (float)mScreenHeight / (float)mScreenWidth;
	        }
	    }
	    else
	    {
	        // Fit vertically
	        if (QCARRuntimeUtilities.IsPortraitOrientation)
	        {
	            viewportDistance = 1;
	        }
	        else
	        {
	            viewportDistance = (float)mTextureInfo.imageSize.y / (float)mTextureInfo.imageSize.x;
	        }
	    }
		
	    m_Camera.orthographicSize = viewportDistance;
	}
	
	
	/// <summary>
	/// Determines whether the device's screen is wider than the aspect ratio of
	/// the current video.
	/// </summary>
	/// <returns><c>true</c> if should fit width; otherwise, <c>false</c>.</returns>
	bool ShouldFitWidth()
	{
	    float screenRatio = (float)mScreenWidth / mScreenHeight;
	    float videoRatio;
		
	    // The video is always rotated 90 degrees in Android, so dimensions are swapped
	    if (QCARRuntimeUtilities.IsPortraitOrientation)
	    {
	        videoRatio = (float)mTextureInfo.imageSize.y / (float)mTextureInfo.imageSize.x;
	    }
	    else
	    {
	        videoRatio = (float)mTextureInfo.imageSize.x / (float)mTextureInfo.imageSize.y;
	    }
		
	    // Equal ratios count as fitting the width.
	    return (screenRatio >= videoRatio);
	}


    #endregion // PRIVATE_METHODS



    #region IVideoBackgroundEventHandler_IMPLEMENTATION

    /// <summary>
    /// Only raises a flag; the texture and mesh are rebuilt in Update.
    /// </summary>
    public void OnVideoBackgroundConfigChanged()
    {
        // We are on Main Thread here, but we don't know what Unity is doing at this point, possibly running Update()
        // This will flag the need to recreate the three things in the correct order in Update()
        mVideoBgConfigChanged = true;
    }

    #endregion // IVideoBackgroundEventHandler_IMPLEMENTATION
}
