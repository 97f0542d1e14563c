/*
 * Lets a user paint on a textured quad with mouse or touch, editing the canvas as an RGBA byte
 * array on the CPU and uploading it to the texture when a dirty flag is set. Awake builds the
 * quad, its material and collider, reads the texture into that array plus a restore copy, and sets
 * up a disc pencil. Each Update raycasts the pointer against this object, turns the hit UV into
 * pixel coordinates, stamps the current mode's brush there and fills larger jumps with a stepped
 * line of stamps. Use* methods switch modes by rebuilding the shared brush array, particle and
 * sound.
 */
using UnityEngine;
using System.Collections;

public class MagicPaint : MonoBehaviour
{
    /// <summary>
    /// Must be readable, because it is read with GetPixel and rewritten with SetPixels32. Its raw
    /// data is replaced by the four-bytes-per-pixel canvas buffer through LoadRawTextureData, so
    /// its raw layout has to match that buffer, one byte each for R, G, B and A.
    /// </summary>
    public Texture2D _PaintTexture;                  //The Paint Texture.
    public bool _CanParticle = true;                 //Can play particle when drawing.
    public bool _CanAudio = true;                    //Can play audio when drawing.
    /// <summary>
    /// _BrushSize does three jobs: it is the radius of the disc brushes built by several Use*
    /// methods, the pointer movement in pixels above which a gap-filling line is drawn, and the
    /// stamp spacing on that line, one stamp every (_BrushSize &gt;&gt; 1) + 1 steps. With 5, a
    /// disc brush is 10×10, a jump of more than 5 pixels starts a line, and every third point on it
    /// gets a stamp.
    /// </summary>
    public int _BrushSize = 5;                       //The pencil size or sacatter texture width & height.
    [SerializeField]
    private Color32 _PaintColor = new Color32(255, 0, 0, 255);        //The paint color
    [SerializeField]
    private Color32 _ClearColor = new Color32(255, 0, 0, 255);        //The clear color
    /// <summary>
    /// The input handlers read this every frame to pick the stamp and line methods. Setting it
    /// alone does not rebuild the brush, particle or sound, so use a Use* method to change modes.
    /// </summary>
    public DrawMode _DrawMode
    {
        get { return m_DrawMode; }
        set
        {
            if (value == m_DrawMode) return;
            m_DrawMode = value;
        }
    }                  //The current draw mode.
    /// <summary>
    /// False only while Pause is in effect; Resume makes it true again.
    /// </summary>
    public bool _CanPaint
    {
        get
        {
            if (m_IsPause) return false;
            return true;
        }
    }

    private DrawMode m_DrawMode = DrawMode.Pencil;
    /// <summary>
    /// Blend strength per unit of brush alpha: t = alpha × 0.004. Alpha 255 gives 1.02, which
    /// Mathf.Lerp clamps to 1, so the brush colour fully replaces the canvas colour. Alpha 128
    /// gives 0.512, about halfway.
    /// </summary>
    private float m_AlphaStrength = 0.004f;
    /// <summary>
    /// Fraction of ±3.14 radians that the ScatterPro random rotation may use. 0.5 limits stamps to
    /// about ±1.57 radians, 0 keeps them upright.
    /// </summary>
    private float m_RotateValue = 0f;                 //The scatter rotate rate.
    /// <summary>
    /// ScatterPro shrinks each stamp by a random rate in [1 − 0.8 × m_ScaleValue, 1]. 0.5 gives 0.6
    /// to 1, and 0 keeps every stamp at full size.
    /// </summary>
    private float m_ScaleValue = 0f;                  //The scatter scale rate.                   

    /// <summary>
    /// Canvas size in pixels, set by ReadPaintTex. Every canvas-sized buffer (paint, clear, wipe,
    /// and the result of PreReadTex) holds width × height × 4 bytes, and they are all indexed with
    /// the same offsets.
    /// </summary>
    private int m_PaintTexWidth;
    private int m_PaintTexHeight;
    /// <summary>
    /// Size of the current brush buffer. A stamp is placed so that brush pixel (m_BrushWidthHalf,
    /// m_BrushHeightHalf) lands on the pointer pixel.
    /// </summary>
    private int m_BrushWidth;
    private int m_BrushHeight;
    private int m_BrushWidthHalf;
    private int m_BrushHeightHalf;

    /// <summary>
    /// Set whenever a ray misses the canvas. The next hit then starts from its own position instead
    /// of drawing a line back to the point where the pointer left.
    /// </summary>
    private bool m_HitOutside = false;                   //Whether the hit point is outside the painting area.
    private bool m_IsPause = false;                      //Whether pause the paint.

    /// <summary>
    /// Canvas pixels, row-major from texture row 0, four bytes per pixel: pixel (x, y) starts at (y
    /// × width + x) × 4. Strokes write only R, G and B and keep alpha. A zero alpha marks a pixel
    /// that no brush changes.
    /// </summary>
    private byte[] m_PaintPixels;                        //The pixels of paint texture.
    /// <summary>
    /// Snapshot taken by ReadPaintTex. Only Clear() reads it, to put the original colours back.
    /// </summary>
    private byte[] m_ClearPixels;                        //The original pixels of paint texture.
    /// <summary>
    /// Current brush, in the same four-byte layout but brush-sized. Its alpha decides where a stamp
    /// lands, and in the brush, spray and scatter modes also how strongly.
    /// </summary>
    private byte[] m_BrushPixels;                        //The pixels of brush texture.
    /// <summary>
    /// Canvas-sized source for Rail, Sand and Pattern. Its offsets match m_PaintPixels, so the same
    /// canvas pixel is read from both.
    /// </summary>
    private byte[] m_WipePixels;                         //The pixels of wipe texture.
    /// <summary>
    /// Used instead of m_BrushPixels by ScatterPro when m_NeedMultBrushes is set; one entry is
    /// picked at random for each stamp.
    /// </summary>
    private PixelsData[] m_MultBrushPixels;              //The pixels of mult brush.

    /// <summary>
    /// Drifts by random steps of 5 per channel on every Rainbow stamp, starting from the paint
    /// colour set by UseRainbow.
    /// </summary>
    private Color32 m_RainbowColor;                      //The current rainbow brush color.
    /// <summary>
    /// Stored by reference. Scatter and ScatterPro pick one entry at random for each stamp when
    /// m_NeedCustomColors is set, so the array needs at least one colour in those modes.
    /// </summary>
    private Color32[] m_CustomColors;                    //The custom colors array.

    private Touch m_Touch;                               //The touch of touch screen.
    private RaycastHit m_Hit;                            //The raycast hit.
    /// <summary>
    /// Pointer position in canvas pixels (hit UV multiplied by the canvas size), not in the 0–1 UV
    /// range.
    /// </summary>
    private Vector2 m_UVPos;                             //The brush position.
    /// <summary>
    /// Where the last stamp or line ended. The gap-filling line runs from here to m_UVPos.
    /// </summary>
    private Vector2 m_LastUVPos;                         //The last brush position.
    /// <summary>
    /// m_LastDrawTime and m_LastDrawPos throttle Spray, Scatter and ScatterPro: a new stamp close
    /// to the last landed one is skipped until enough time has passed.
    /// </summary>
    private float m_LastDrawTime;                        //The last draw time.
    private Vector2 m_LastDrawPos;                       //The last draw position 2D.

    /// <summary>
    /// Dirty flag. Stamps only edit m_PaintPixels, and UpdateTexture uploads when this is set, so
    /// any number of stamps in one frame cost one upload.
    /// </summary>
    private bool m_NeedUpdate = false;                   //Whether need to update the paint.
    private bool m_NeedCustomColors = false;             //Whether need to use custom colors.
    private bool m_NeedMultBrushes = false;              //Whether need to mult brush textures.
    /// <summary>
    /// When false, Paster mode draws only through Paster(), never on a pointer press.
    /// </summary>
    private bool m_AutoPaster = true;                    //Whether need to auto paster when mouse down.

    private GameObject m_ParticleGO;                     //The particle system gameobject.
    private Transform m_ParticleTra;                     //The particle system transform.
    private ParticleSystem m_ParticlePS;                 //The particle system.
    /// <summary>
    /// Emission rate read from the particle prefab and restored with a random factor while drawing.
    /// Otherwise the live rate is held at 0.
    /// </summary>
    private float m_ParticleStartRate;                   //The particle system start emission rate.
    private GameObject m_AudioGO;                        //The audio gameobject.
    /// <summary>
    /// Created by SetAudio. The input handlers and Pause use it directly, so SetAudio has to have
    /// run first, which UsePencil in Awake makes sure of.
    /// </summary>
    private AudioSource m_AudioSource;                   //The audio source.

    /// <summary>
    /// Order matters: CreatePaint attaches the material and collider mesh, ReadPaintTex fills the
    /// canvas buffers and sizes, and UsePencil builds the first brush plus the audio source that
    /// the input handlers use every frame.
    /// </summary>
    void Awake()
    {
        CreatePaint();
        ReadPaintTex(_PaintTexture);
        UsePencil(_BrushSize);
    }

    /// <summary>
    /// Input is read before UpdateTexture, so the stamps made this frame are uploaded in the same
    /// frame.
    /// </summary>
    void Update()
    {
        // Desktop players, web players and editors read the mouse; every other platform reads
        // touches.
        switch(Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXWebPlayer:MousePaint();break;

            default:TouchPaint();break;
        }
        UpdateTexture();
    }

    //Update the texture of the painting.
    private void UpdateTexture()
    {
        // Apply(false) uploads without recomputing mipmaps. LoadRawTextureData takes the bytes as
        // they are, so m_PaintPixels has to keep the texture's size and layout.
        if(m_NeedUpdate)
        {
            m_NeedUpdate = false;
            _PaintTexture.LoadRawTextureData(m_PaintPixels);
            _PaintTexture.Apply(false);
        }
    }

    //Change the emission rate of the particle system with delay.
    IEnumerator IE_ChangeParticleRate(float rate)
    {
        // Started once per drawing frame. After the frame ends, the rate becomes the prefab rate
        // times a random factor in [0.1, 1.1], so 20 gives 2 to 22 particles per second and the
        // flow flickers while drawing.
        yield return new WaitForEndOfFrame();
        m_ParticlePS.emissionRate = rate * (Random.value + 0.1f);
    }

    //For the desktop platform and editor platform.
    private void MousePaint()
    {
        // While paused no input is read, releases included. Pause stops the particle and the sound
        // itself for that reason.
        if (m_IsPause) return;
        // Held branch. It runs every frame the button is down, including the press frame, and
        // always before the press branch below.
        if (Input.GetMouseButton(0))
        {
            //When mouse down, mouse as the brush to draw.
            if(!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),out m_Hit,Mathf.Infinity))
            {
                // A miss ends this frame's work, including the line step at the end, and flags the
                // next hit to start a fresh stroke.
                m_HitOutside = true;
                return;
            }
            if(m_Hit.transform!=transform)
            {
                m_HitOutside = true;
                return;
            }
            //Get the texture coord of the hit position.
            m_LastUVPos = m_UVPos;
            // textureCoord is only filled for a MeshCollider hit, which CreatePaint provides. UV
            // (0.5, 0.25) on a 512×256 canvas becomes pixel (256, 64).
            m_UVPos = m_Hit.textureCoord;
            m_UVPos.x *= m_PaintTexWidth;
            m_UVPos.y *= m_PaintTexHeight;
            // Coming back onto the canvas: drop the old last point so that no line is drawn across
            // the part that was outside.
            if (m_HitOutside)
            {
                m_LastUVPos = m_UVPos;
                m_HitOutside = false;
            }

            // Paster never shows particles or plays the drawing sound.
            if (_CanParticle && m_ParticleGO && _DrawMode != DrawMode.Paster)
            {
                // Moves the particle under the pointer, 10 units in front of the camera.
                m_ParticleTra.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
                if (!m_ParticlePS.isPlaying) m_ParticlePS.Play();
                // Restarted every held frame, so the emission rate is picked again each frame.
                StartCoroutine(IE_ChangeParticleRate(m_ParticleStartRate));
            }
            if (_CanAudio && _DrawMode != DrawMode.Paster && !m_AudioSource.isPlaying)
            {
                m_AudioSource.Play();
            }
            //Select different drawing mode, run the corresponding method.
            switch (_DrawMode)
            {
                case DrawMode.Pencil:
                case DrawMode.Brush: DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Rainbow: DrawRainbowBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Spray: DrawSprayBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Scatter: DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.ScatterPro: DrawScatterProBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Rail: DrawRailBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Sand: DrawSandBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Pattern: DrawPatternBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
            }
        }
        // Release: stop the particle with its rate at 0, and stop the drawing sound.
        if(Input.GetMouseButtonUp(0))
        {
            if(m_ParticleGO)
            {
                if (m_ParticlePS.isPlaying) m_ParticlePS.Stop();
                m_ParticlePS.emissionRate = 0;
            }
            if (m_AudioSource.isPlaying)
            {
                m_AudioSource.Stop();
            }
        }
        // Press branch. It runs after the held branch on the same frame and resets m_LastUVPos to
        // the press point, so a new stroke never joins the end of the previous stroke.
        if (Input.GetMouseButtonDown(0))
        {
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out m_Hit, Mathf.Infinity))
                return;
            if (m_Hit.transform != transform)
            {
                m_HitOutside = true;
                return;
            }
            m_UVPos = m_Hit.textureCoord;
            m_UVPos.x *= m_PaintTexWidth;
            m_UVPos.y *= m_PaintTexHeight;
            m_LastUVPos = m_UVPos;

            switch (_DrawMode)
            {
                case DrawMode.Pencil:
                case DrawMode.Brush:
                // Spray's first dab goes through DrawBrush, so it lands centred, without jitter
                // and outside the spray throttle.
                case DrawMode.Spray: DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Rainbow: DrawRainbowBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Scatter: DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.ScatterPro: DrawScatterProBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                // Paster stamps only here, on the press, and only when m_AutoPaster is set;
                // holding the button does not repeat it.
                case DrawMode.Paster:if (m_AutoPaster)DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Rail: DrawRailBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Sand: DrawSandBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                case DrawMode.Pattern: DrawPatternBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
            }
        }
        // Runs every frame, pressed or not. Once a line is drawn, m_LastUVPos catches up, so
        // nothing is drawn again until the pointer moves. A jump of 12 pixels with _BrushSize 5
        // gets a line.
        if (Vector2.Distance(m_UVPos,m_LastUVPos)>_BrushSize)
        {
            //Select different drawing mode, run the corresponding method.
            switch (_DrawMode)
            {
                case DrawMode.Pencil:
                case DrawMode.Brush: DrawLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Rainbow: DrawRainbowLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Spray: DrawSprayLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Scatter: DrawScatterLine(m_LastUVPos,m_UVPos); break;
                case DrawMode.ScatterPro: DrawScatterProLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Rail: DrawRailLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Sand: DrawSandLine(m_LastUVPos, m_UVPos); break;
                case DrawMode.Pattern: DrawPatternLine(m_LastUVPos, m_UVPos); break;
            }
            // Without this the same gap would be filled again on every later frame.
            m_LastUVPos = m_UVPos;
        }
    }

    //For the mobile platform.
    private void TouchPaint()
    {
        if (m_IsPause) return;
        // No touches at all: stop the particle and the sound, as a mouse release does.
        if (Input.touchCount == 0)
        {
            if (m_ParticleGO)
            {
                if (m_ParticlePS.isPlaying) m_ParticlePS.Stop();
                m_ParticlePS.emissionRate = 0;
            }
            if (m_AudioSource.isPlaying)
            {
                m_AudioSource.Stop();
            }
        }
        else
        {
            // Only the first touch in the list is used, and only while its fingerId is 0. Any
            // other finger is ignored.
            m_Touch = Input.GetTouch(0);
            if (m_Touch.fingerId != 0) return;

            // Paint is added only in Moved frames, which play the mouse's held role. A finger
            // resting still adds nothing after the Began stamp.
            if (m_Touch.phase == TouchPhase.Moved)
            {
                //When touch - moved, mouse as the brush to draw.
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(m_Touch.position), out m_Hit, Mathf.Infinity))
                {
                    m_HitOutside = true;
                    return;
                }
                if (m_Hit.transform != transform)
                {
                    m_HitOutside = true;
                    return;
                }
                //Get the texture coord of the hit position.
                m_LastUVPos = m_UVPos;
                m_UVPos = m_Hit.textureCoord;
                m_UVPos.x *= m_PaintTexWidth;
                m_UVPos.y *= m_PaintTexHeight;
                if (m_HitOutside)
                {
                    m_LastUVPos = m_UVPos;
                    m_HitOutside = false;
                }

                if (_CanParticle && m_ParticleGO && _DrawMode != DrawMode.Paster)
                {
                    m_ParticleTra.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
                    if (!m_ParticlePS.isPlaying) m_ParticlePS.Play();
                    StartCoroutine(IE_ChangeParticleRate(m_ParticleStartRate));
                }
                if (_CanAudio && _DrawMode != DrawMode.Paster && !m_AudioSource.isPlaying)
                {
                    m_AudioSource.Play();
                }
                //Select different drawing mode, run the corresponding method.
                switch (_DrawMode)
                {
                    case DrawMode.Pencil:
                    case DrawMode.Brush: DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Rainbow: DrawRainbowBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Spray: DrawSprayBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Scatter: DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.ScatterPro: DrawScatterProBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Rail: DrawRailBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Sand: DrawSandBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Pattern: DrawPatternBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                }
            }
            // Ended plays the mouse release role and stops the effects.
            if (m_Touch.phase == TouchPhase.Ended)
            {
                if (m_ParticleGO)
                {
                    if (m_ParticlePS.isPlaying) m_ParticlePS.Stop();
                    m_ParticlePS.emissionRate = 0;
                }
                if (m_AudioSource.isPlaying)
                {
                    m_AudioSource.Stop();
                }
            }
            // Began resets m_LastUVPos and m_HitOutside, so a new touch stroke never connects to
            // the previous one.
            if (m_Touch.phase == TouchPhase.Began)
            {
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(m_Touch.position), out m_Hit, Mathf.Infinity))
                {
                    m_HitOutside = true;
                    return;
                }
                if (m_Hit.transform != transform)
                {
                    m_HitOutside = true;
                    return;
                }
                m_UVPos = m_Hit.textureCoord;
                m_UVPos.x *= m_PaintTexWidth;
                m_UVPos.y *= m_PaintTexHeight;
                m_LastUVPos = m_UVPos;
                m_HitOutside = false;
                switch (_DrawMode)
                {
                    case DrawMode.Pencil:
                    case DrawMode.Brush:
                    case DrawMode.Spray: DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Rainbow: DrawRainbowBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Scatter: DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.ScatterPro: DrawScatterProBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Paster: if (m_AutoPaster) DrawBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Rail: DrawRailBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Sand: DrawSandBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                    case DrawMode.Pattern: DrawPatternBrush((int)m_UVPos.x, (int)m_UVPos.y); break;
                }
            }
            // Same gap fill as the mouse path, run while any touch is present.
            if (Vector2.Distance(m_UVPos, m_LastUVPos) > _BrushSize)
            {
                //Select different drawing mode, run the corresponding method.
                switch (_DrawMode)
                {
                    case DrawMode.Pencil:
                    case DrawMode.Brush: DrawLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Rainbow: DrawRainbowLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Spray: DrawSprayLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Scatter: DrawScatterLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.ScatterPro: DrawScatterProLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Rail: DrawRailLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Sand: DrawSandLine(m_LastUVPos, m_UVPos); break;
                    case DrawMode.Pattern: DrawPatternLine(m_LastUVPos, m_UVPos); break;
                }
                m_LastUVPos = m_UVPos;
            }
        }
    }

    //Pencil, Brush or Spray mode. Draw a brush on texture.
    private void DrawBrush(int px,int py)
    {
        // Top-left corner of the stamp in canvas pixels. startIndex walks the canvas buffer in
        // step with the brush buffer, one pixel at a time.
        int startX = px - m_BrushWidthHalf;
        int startY = py - m_BrushHeightHalf;
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii=0;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            // Rows above or below the canvas are skipped whole, but startIndex is still moved to
            // the next row so later rows line up.
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;              
            }
            else
            {
                // minIndex and maxIndex bound this canvas row. A brush column left or right of the
                // canvas falls outside them and is skipped instead of wrapping into the
                // neighbouring row. For width 100, row 3 covers bytes 1200 to 1599.
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    // Byte offset of brush pixel (j, i) in the brush buffer.
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {                       
                        //Get pixel color
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            // Each channel moves toward the brush colour by brush alpha ×
                            // m_AlphaStrength. Paint 200, brush 0, alpha 128 gives 200 − 200 ×
                            // 0.512 = 97.6, stored as 97. Brush pixels and canvas pixels with zero
                            // alpha are left alone, and canvas alpha is never written.
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], m_BrushPixels[ii], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], m_BrushPixels[ii + 1], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], m_BrushPixels[ii + 2], m_BrushPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                // Jump to the same start column on the next canvas row.
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        // Only marks the texture dirty; the upload happens in UpdateTexture.
        m_NeedUpdate = true;
    }

    //Rainbow mode. Draw a brush on texture with rainbow color.
    private void DrawRainbowBrush(int px, int py)
    {
        // Each channel takes a random step of −5, 0 or +5 (the int Random.Range excludes 2) and
        // stays within 50–254. Red 100 with a step of +1 becomes 105.
        m_RainbowColor.r = (byte)Mathf.Clamp(m_RainbowColor.r + 5 * Random.Range(-1, 2), 50, 254);
        m_RainbowColor.g = (byte)Mathf.Clamp(m_RainbowColor.g + 5 * Random.Range(-1, 2), 50, 254);
        m_RainbowColor.b = (byte)Mathf.Clamp(m_RainbowColor.b + 5 * Random.Range(-1, 2), 50, 254);
        // SetColor recolours the brush and the particle but also overwrites _PaintColor, so the
        // previous value is put back right after.
        Color32 lastColor = _PaintColor;
        SetColor(m_RainbowColor);
        _PaintColor = lastColor;
        // From here the stamp works the same way as DrawBrush, using the freshly recoloured brush.
        int startX = px - m_BrushWidthHalf;
        int startY = py - m_BrushHeightHalf;
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], m_BrushPixels[ii], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], m_BrushPixels[ii + 1], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], m_BrushPixels[ii + 2], m_BrushPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_NeedUpdate = true;
    }

    //Spray mode. Spary your brush on texture.
    private void DrawSprayBrush(int px, int py)
    {
        // Throttle: within 50 pixels of the last dab, a new one is allowed only after 0.2 seconds.
        // Farther away it always lands.
        if (Vector2.Distance(m_LastDrawPos, new Vector2(px, py)) < 50)
        {
            if (Time.time - m_LastDrawTime < 0.2f) return;
        }
        // Random offset of −3 to 2 pixels on each axis, as the int Random.Range excludes its upper
        // bound.
        int startX = px - m_BrushWidthHalf + Random.Range(-3,3);
        int startY = py - m_BrushHeightHalf + Random.Range(-3,3);
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], m_BrushPixels[ii], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], m_BrushPixels[ii + 1], m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], m_BrushPixels[ii + 2], m_BrushPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        // Recorded only when a dab lands, so skipped calls do not restart the timer.
        m_LastDrawTime = Time.time;
        m_LastDrawPos = new Vector2(px, py);
        m_NeedUpdate = true;
    }

    //Scatter mode. Scatter texture on the texture.
    private void DrawScatterBrush(int px, int py)
    {
        // Tighter throttle than Spray: 20 pixels and 0.15 seconds.
        if (Vector2.Distance(m_LastDrawPos, new Vector2(px,py)) < 20)
        {
            if (Time.time - m_LastDrawTime < 0.15f) return;
        }
        // Stamps scatter by −20 to 19 pixels around the point on each axis.
        int startX = px - m_BrushWidthHalf + Random.Range(-20,20);
        int startY = py - m_BrushHeightHalf + Random.Range(-20,20);
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        float alphaMultiply = 1f;
        // With custom colours the shared brush is recoloured in place, so m_BrushPixels keeps that
        // colour until the next stamp or the next SetColor.
        if (m_NeedCustomColors)
        {
            ApplyColorToBrush(m_CustomColors[Random.Range(0, m_CustomColors.Length)]);
        }
        else
            alphaMultiply = 0.075f * Random.Range(1, 5) + 0.7f;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            // With alphaMultiply 0.85, a brush red of 200 blends toward 170. Brush
                            // alpha still sets how far it moves.
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], m_BrushPixels[ii] * alphaMultiply, m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], m_BrushPixels[ii + 1] * alphaMultiply, m_BrushPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], m_BrushPixels[ii + 2] * alphaMultiply, m_BrushPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_LastDrawTime = Time.time;
        m_LastDrawPos = new Vector2(px, py);
        m_NeedUpdate = true;
    }

    //ScatterPro mode. Scatter texture on the texture with rotate and scale.
    private void DrawScatterProBrush(int px, int py)
    {
        if (Vector2.Distance(m_LastDrawPos, new Vector2(px, py)) < 20)
        {
            if (Time.time - m_LastDrawTime < 0.15f) return;
        }
        PixelsData final;
        if (m_NeedMultBrushes)
        {
            // Picks one of the multi-brush images at random. RotatePixels and ScalePixels each
            // return a new buffer, so the stored images are never altered.
            final = m_MultBrushPixels[Random.Range(0, m_MultBrushPixels.Length)];
            // Angle in radians within ±3.14 × m_RotateValue.
            final = RotatePixels(final.Pixels, final.Width, final.Height, Random.Range(-3.14f * m_RotateValue, 3.14f * m_RotateValue));
            // Scale rate in [1 − 0.8 × m_ScaleValue, 1], applied after the rotation.
            final = ScalePixels(final.Pixels, final.Width, final.Height, Random.Range(1 - m_ScaleValue * 0.8f, 1));
        }
        else
        {
            final = RotatePixels(m_BrushPixels, m_BrushWidth, m_BrushHeight, Random.Range(-3.14f * m_RotateValue, 3.14f * m_RotateValue));
            final = ScalePixels(final.Pixels, final.Width, final.Height, Random.Range(1 - m_ScaleValue * 0.8f, 1));
        }

        // Centres the transformed image on the point using its own size, since rotation and
        // scaling change it, then adds the −20 to 19 scatter.
        int startX = (int)(px - final.Width * 0.5f + Random.Range(-20, 20));
        int startY = (int)(py - final.Height * 0.5f + Random.Range(-20, 20));
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        // ApplyColor writes only into this per-stamp copy, so m_BrushPixels and the multi-brush
        // images keep their original colours.
        if (m_NeedCustomColors)
        {
            ApplyColor(final, m_CustomColors[Random.Range(0, m_CustomColors.Length)]);
        }
        else
            ApplyColor(final, _PaintColor);
        // Same stamping loop as DrawBrush, sized by the transformed image instead of the brush
        // fields.
        for (int i = 0; i < final.Height; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < final.Width; j++)
                {
                    ii = (final.Width * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color
                        if (final.Pixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], final.Pixels[ii], final.Pixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], final.Pixels[ii + 1], final.Pixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], final.Pixels[ii + 2], final.Pixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_LastDrawTime = Time.time;
        m_LastDrawPos = new Vector2(px, py);
        m_NeedUpdate = true;
    }

    //Rail mode. Draw a rail on texture wiped the area.
    private void DrawRailBrush(int px, int py)
    {
        int startX = px - m_BrushWidthHalf;
        int startY = py - m_BrushHeightHalf;
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        // Per-stamp stencil: RGB is the paint colour, and alpha is the wipe buffer's alpha under
        // each brush pixel, so the wipe image decides how strongly each spot is coloured.
        byte[] tempPixels=new byte[m_BrushWidth * m_BrushHeight * 4];
        //Get the wipe pixels.
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        tempPixels[ii] = _PaintColor.r;
                        tempPixels[ii + 1] = _PaintColor.g;
                        tempPixels[ii + 2] = _PaintColor.b;
                        // m_WipePixels is indexed with canvas offsets, so it has to be
                        // canvas-sized. ReadWipeTex and PreReadTex both build it that way.
                        tempPixels[ii + 3] = m_WipePixels[startIndex + 3];                           
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        // Blend pass. The disc in m_BrushPixels only decides where a stamp lands, and the
        // tempPixels alpha decides how much: wipe alpha 255 replaces fully, and wipe alpha 0
        // leaves the canvas unchanged.
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color. Using the ii pixel rgb and startIndex pixel alpha to apply blend.
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], tempPixels[ii], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], tempPixels[ii + 1], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], tempPixels[ii + 2], tempPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                // Entries for positions off the canvas stay zero in tempPixels, and the same
                // bounds checks skip them in this pass.
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_NeedUpdate = true;
    }

    //Sand mode. Draw sand texture on texture wiped the area.
    private void DrawSandBrush(int px, int py)
    {
        int startX = px - m_BrushWidthHalf;
        int startY = py - m_BrushHeightHalf;
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        byte[] tempPixels = new byte[m_BrushWidth * m_BrushHeight * 4];
        float final = 0;
        //Get the wipe pixels.
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        // Wipe red is scaled so that 200 maps to the full paint colour. Red 100
                        // gives a factor of 0.5, and paint red 255 becomes 127. Red 255 gives
                        // 1.275, and the result is clamped to 255.
                        final = m_WipePixels[startIndex] / 200f;
                        tempPixels[ii] = (byte)Mathf.Clamp(_PaintColor.r*final, 0, 255);
                        tempPixels[ii + 1] = (byte)Mathf.Clamp(_PaintColor.g*final, 0, 255);
                        tempPixels[ii + 2] = (byte)Mathf.Clamp(_PaintColor.b*final, 0, 255);
                        // Alpha still comes from the wipe image, as in Rail, so transparent parts
                        // of the sand image leave the canvas unchanged.
                        tempPixels[ii + 3] = m_WipePixels[startIndex + 3];
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color. Using the ii pixel rgb and startIndex pixel alpha to apply blend.
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            // Blend as in Rail: the disc decides where a stamp lands, and the sand
                            // alpha decides how much.
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], tempPixels[ii], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], tempPixels[ii + 1], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], tempPixels[ii + 2], tempPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_NeedUpdate = true;
    }

    //Pattern mode. Draw a texture on texture wiped the area.
    private void DrawPatternBrush(int px, int py)
    {
        int startX = px - m_BrushWidthHalf;
        int startY = py - m_BrushHeightHalf;
        int startIndex = (m_PaintTexWidth * startY + startX) * 4;
        int py_;
        int minIndex, maxIndex;
        int ii = 0;
        byte[] tempPixels = new byte[m_BrushWidth * m_BrushHeight * 4];
        //Get the wipe pixels.
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        // Pattern copies the wipe image's own colours, so _PaintColor plays no
                        // part in the stamp.
                        tempPixels[ii] = m_WipePixels[startIndex];
                        tempPixels[ii + 1] = m_WipePixels[startIndex + 1];
                        tempPixels[ii + 2] = m_WipePixels[startIndex + 2];
                        tempPixels[ii + 3] = m_WipePixels[startIndex + 3];
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        // Blend as in Rail: the disc decides where, and the pattern alpha decides how much.
        for (int i = 0; i < m_BrushHeight; i++)
        {
            py_ = startY + i;
            if (py_ < 0 || py_ > m_PaintTexHeight - 1)
            {
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
            else
            {
                minIndex = py_ * m_PaintTexWidth * 4;
                maxIndex = (py_ + 1) * m_PaintTexWidth * 4;
                for (int j = 0; j < m_BrushWidth; j++)
                {
                    ii = (m_BrushWidth * i + j) * 4;
                    if (startIndex >= minIndex && startIndex < maxIndex)
                    {
                        //Get pixel color. Using the ii pixel rgb and startIndex pixel alpha to apply blend.
                        if (m_BrushPixels[ii + 3] > 0 && m_PaintPixels[startIndex + 3] > 0)
                        {
                            m_PaintPixels[startIndex] = (byte)Mathf.Lerp(m_PaintPixels[startIndex], tempPixels[ii], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 1] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 1], tempPixels[ii + 1], tempPixels[ii + 3] * m_AlphaStrength);
                            m_PaintPixels[startIndex + 2] = (byte)Mathf.Lerp(m_PaintPixels[startIndex + 2], tempPixels[ii + 2], tempPixels[ii + 3] * m_AlphaStrength);
                        }
                    }
                    startIndex += 4;
                }
                startIndex = (m_PaintTexWidth * (startY + i + 1) + startX) * 4;
            }
        }
        m_NeedUpdate = true;
    }

    //Pencil or Brush mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawLine(Vector2 start, Vector2 end)
    {
        // Integer Bresenham walk from start to end. w and h are the spans, dx1 and dy1 the step
        // signs, and numerator the error term that picks a step in x, y or both.
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        // A stamp lands on every (skip + 1)-th point. With _BrushSize 5, skip is 2, so points 3,
        // 6, 9 and so on get stamps, and _BrushSize 0 or 1 stamps every point. The start point,
        // where an earlier stamp fell, is not stamped again here.
        int skip = _BrushSize >> 1, skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                DrawBrush(x1, y1);
            }
            // The end point is checked before stepping, so it is processed once and then the loop
            // stops. It gets a stamp only when the count lands on it.
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            // Step in x when twice the error is above −h, and in y when it is below w; on a
            // diagonal both happen. From (0, 0) to (4, 2): w is 4, h is 2, the error starts at 2,
            // and the walk visits (0,0), (1,0), (2,1), (3,1), (4,2).
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Rainbow mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawRainbowLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = _BrushSize >> 1, skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Same walk and spacing as DrawLine. Each stamp advances the colour walk, so the
                // colour drifts along the line.
                DrawRainbowBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Spray mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawSprayLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = _BrushSize >> 1, skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Time.time does not change within a frame, so along this line only points at
                // least 50 pixels from the last landed dab get one, because of the spray throttle.
                DrawSprayBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Scatter mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawScatterLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = (_BrushSize>>1), skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // The scatter throttle applies to each point, so within one frame only points at
                // least 20 pixels from the last landed stamp get one.
                DrawScatterBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //ScatterPro mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawScatterProLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = (_BrushSize >> 1), skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Same 20-pixel rule as Scatter. Each landed stamp also rotates and scales its own
                // copy of the brush.
                DrawScatterProBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Rail mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawRailLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = (_BrushSize >> 1), skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Same walk and spacing as DrawLine, stamping the wipe stencil in the paint
                // colour.
                DrawRailBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Sand mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawSandLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = (_BrushSize >> 1), skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Same walk and spacing as DrawLine, stamping the red-tinted sand image.
                DrawSandBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Pattern mode. Draw a line in order to improve the efficiency and make the line more stable.
    private void DrawPatternLine(Vector2 start, Vector2 end)
    {
        int x1 = (int)(start.x);
        int y1 = (int)(start.y);
        int x2 = (int)(end.x);
        int y2 = (int)(end.y);

        int w = Mathf.Abs(x2 - x1);
        int h = Mathf.Abs(y2 - y1);
        int dx1;
        if (x1 < x2) dx1 = 1; else dx1 = -1;
        int dy1;
        if (y1 < y2) dy1 = 1; else dy1 = -1;
        int numerator = w - h;
        bool end_ = true;
        int skip = (_BrushSize >> 1), skips = 0;
        while (end_)
        {
            skips++;
            if (skips > skip)
            {
                skips = 0;
                // Same walk and spacing as DrawLine, stamping the pattern's own colours.
                DrawPatternBrush(x1, y1);
            }
            if (x1 == x2 && y1 == y2) end_ = false;
            int numerator2 = 2 * numerator;
            if (numerator2 > -h)
            {
                numerator -= h;
                x1 += dx1;
            }
            if (numerator2 < w)
            {
                numerator += w;
                y1 += dy1;
            }
        }
    }

    //Read the pixels from the paint texture.
    private void ReadPaintTex(Texture2D tex)
    {
        // Sizes come from _PaintTexture, not from tex. Both callers pass _PaintTexture itself, so
        // the two agree.
        m_PaintTexWidth = _PaintTexture.width;
        m_PaintTexHeight = _PaintTexture.height;
        m_PaintPixels = new byte[m_PaintTexWidth * m_PaintTexHeight * 4];
        m_ClearPixels = new byte[m_PaintTexWidth * m_PaintTexHeight * 4];
        // Copies tex into _PaintTexture and uploads it. With the callers shown, this rewrites the
        // texture with its own pixels.
        _PaintTexture.SetPixels32(tex.GetPixels32());
        _PaintTexture.Apply(false);
        int ii = 0;
        for (int i = 0; i < m_PaintTexHeight; i++)
        {
            for (int j = 0; j < m_PaintTexWidth; j++)
            {
                // GetPixel returns a Color, which is converted to Color32, so each channel becomes
                // a 0–255 byte.
                Color32 temp = _PaintTexture.GetPixel(j, i);
                // Both buffers start identical. m_ClearPixels is only read afterwards, by Clear().
                m_PaintPixels[ii] = m_ClearPixels[ii] = temp.r;
                m_PaintPixels[ii + 1] = m_ClearPixels[ii + 1] = temp.g;
                m_PaintPixels[ii + 2] = m_ClearPixels[ii + 2] = temp.b;
                m_PaintPixels[ii + 3] = m_ClearPixels[ii + 3] = temp.a;
                ii += 4;
            }
        }
    }

    //Read the pixels from the wipe texture.
    private void ReadWipeTex(Texture2D tex)
    {
        // Always canvas-sized, whatever the size of tex, so ReadPaintTex has to have run first. A
        // smaller image tiles through the modulo, so a 64×64 image repeats 8 times each way on a
        // 512×512 canvas. A larger one is cropped.
        m_WipePixels = new byte[m_PaintTexWidth * m_PaintTexHeight * 4];
        int ii = 0;
        for (int i = 0; i < m_PaintTexHeight; i++)
        {
            for (int j = 0; j < m_PaintTexWidth; j++)
            {
                Color32 temp = tex.GetPixel( j % tex.width, i % tex.height );
                m_WipePixels[ii] = temp.r;
                m_WipePixels[ii + 1] = temp.g;
                m_WipePixels[ii + 2] = temp.b;
                m_WipePixels[ii + 3] = temp.a;
                ii += 4;
            }
        }
    }

    //Read the pixels from the brush texture.
    private void ReadBrushTex(Texture2D tex)
    {
        // Replaces the brush with the pixels of tex at its own size. Each Color channel from 0 to
        // 1 is scaled by 255 and truncated, so 1.0 becomes 255 and 0.5 becomes 127.
        m_BrushWidth = tex.width;
        m_BrushHeight = tex.height;
        m_BrushPixels = new byte[m_BrushWidth * m_BrushHeight * 4];
        int ii = 0;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            for (int j = 0; j < m_BrushWidth; j++)
            {
                Color temp = tex.GetPixel(j, i);
                m_BrushPixels[ii] = (byte)(temp.r * 255);
                m_BrushPixels[ii + 1] = (byte)(temp.g * 255);
                m_BrushPixels[ii + 2] = (byte)(temp.b * 255);
                m_BrushPixels[ii + 3] = (byte)(temp.a * 255);
                ii += 4;
            }
        }
        // Half sizes round down: a 25-pixel-wide brush gets 12, so brush column 12 sits on the
        // pointer.
        m_BrushWidthHalf = (int)(m_BrushWidth * 0.5f);
        m_BrushHeightHalf = (int)(m_BrushHeight * 0.5f);
    }

    //Read the pixels from the brush textures.
    private void ReadMultBrushTex(Texture2D[] texes)
    {
        // One PixelsData per texture, each keeping its own size and read the same way as
        // ReadBrushTex. An empty array leaves no entries to pick from.
        m_MultBrushPixels = new PixelsData[texes.Length];
        for (int i = 0; i < texes.Length; i++)
        {
            m_MultBrushPixels[i] = new PixelsData();
            m_MultBrushPixels[i].Width = texes[i].width;
            m_MultBrushPixels[i].Height = texes[i].height;
            m_MultBrushPixels[i].Pixels = new byte[m_MultBrushPixels[i].Width * m_MultBrushPixels[i].Height * 4];
            int jj = 0;
            for (int j = 0; j < m_MultBrushPixels[i].Height; j++)
            {
                for (int k = 0; k < m_MultBrushPixels[i].Width; k++)
                {
                    Color temp = texes[i].GetPixel(k, j);
                    m_MultBrushPixels[i].Pixels[jj] = (byte)(temp.r * 255);
                    m_MultBrushPixels[i].Pixels[jj + 1] = (byte)(temp.g * 255);
                    m_MultBrushPixels[i].Pixels[jj + 2] = (byte)(temp.b * 255);
                    m_MultBrushPixels[i].Pixels[jj + 3] = (byte)(temp.a * 255);
                    jj += 4;
                }
            }
        }
    }

    //Apply the color to the brush texture.
    private void ApplyColorToBrush(Color32 color)
    {
        // Overwrites the RGB of every brush pixel and leaves alpha, so the brush keeps its shape
        // and soft edges but takes one flat colour. It changes m_BrushPixels in place, and the
        // change lasts until the brush is rebuilt.
        int ii = 0;
        for (int i = 0; i < m_BrushHeight; i++)
        {
            for (int j = 0; j < m_BrushWidth; j++)
            {
                m_BrushPixels[ii] = color.r;
                m_BrushPixels[ii+1] = color.g;
                m_BrushPixels[ii+2] = color.b;
                ii += 4;
            }
        }
    }

    //Apply the color to the brush texture.
    private void ApplyColor(PixelsData data, Color32 color)
    {
        // Same recolouring on a given PixelsData. ScatterPro passes its per-stamp copy.
        int ii = 0;
        for (int i = 0; i < data.Height; i++)
        {
            for (int j = 0; j < data.Width; j++)
            {
                data.Pixels[ii] = color.r;
                data.Pixels[ii + 1] = color.g;
                data.Pixels[ii + 2] = color.b;
                ii += 4;
            }
        }
    }

    //Get the alpha value of paint texture pixel.
    private float GetAlpha(int x,int y)
    {
        // Returns the canvas alpha byte (0–255) as a float, so comparisons with 0 in
        // SetOutAreaFromTex are exact.
        return m_PaintPixels[y * m_PaintTexWidth * 4 + 4 * x + 3];
    }

    //Set the alpha of paint texture pixel 0 (invisible)
    private void SetAlpha(int x,int y)
    {
        // A zero alpha makes every brush skip this pixel, since the stamp loops need canvas alpha
        // above 0.
        m_PaintPixels[y * m_PaintTexWidth * 4 + 4 * x + 3] = 0;
    }

    //Set the outside area of painting corresponding to the given texture.
    public void SetOutAreaFromTex(Texture2D tex)
    {
        // tex must match the canvas size, because its pixel (j, i) is compared with canvas pixel
        // (j, i).
        if(tex.width!=m_PaintTexWidth || tex.height!=m_PaintTexHeight)
        {
            Debug.LogWarning("The texture's rect must be the same with the paint texture!");
            return;
        }
        //Set the four edge alpha 0.
        for (int i = 0; i < m_PaintTexHeight; i++)
        {
            SetAlpha(0, i);
            SetAlpha(m_PaintTexWidth - 1, i);
        }
        for (int i = 0; i < m_PaintTexWidth; i++)
        {
            SetAlpha(i, 0);
            SetAlpha(i, m_PaintTexHeight - 1);
        }
        // The four sweeps mask the transparent parts of tex that connect to the border. A pixel
        // whose tex alpha is 0 is masked when a neighbour already visited in that sweep is masked,
        // starting from the masked border. A transparent region enclosed by opaque tex pixels has
        // no masked neighbour and stays paintable.
        int px = 0;
        //Left to right.
        for (int i = 1; i < m_PaintTexHeight - 1; i++)
        {
            for (int j = 1; j < m_PaintTexWidth - 1; j++)
            {
                px = 4 * j + m_PaintTexWidth * i * 4;              
                Color temp = tex.GetPixel(j, i);
                // Keep the pixel only if the left neighbour and the neighbour in row i − 1 are
                // both still unmasked. If either one is 0, the pixel is masked: left 0 with the
                // other at 255 masks it.
                if (temp.a.Equals(0))
                {
                    if (!GetAlpha(j - 1, i).Equals(0))
                        if (!GetAlpha(j, i - 1).Equals(0))
                            continue;
                    m_PaintPixels[px + 3] = 0;
                }
            }
        }
        //Right to left.
        for (int i = 1; i < m_PaintTexHeight - 1; i++)
        {
            // Same test with the right neighbour, so masking spreads leftward along each row.
            for (int j = m_PaintTexWidth - 2; j >= 1; j--)
            {
                px = 4 * j + m_PaintTexWidth * i * 4;               
                Color temp = tex.GetPixel(j, i);
                if (temp.a.Equals(0))
                {
                    if (!GetAlpha(j + 1, i).Equals(0))
                        if (!GetAlpha(j, i - 1).Equals(0))
                            continue;
                    m_PaintPixels[px + 3] = 0;
                }
            }
        }
        //Top to bottom.
        for (int i = m_PaintTexHeight - 2; i >= 1; i--)
        {
            // Rows now run from high i down and read row i + 1, so masking spreads toward row 0.
            for (int j = 1; j < m_PaintTexWidth - 1; j++)
            {
                px = 4 * j + m_PaintTexWidth * i * 4;                
                Color temp = tex.GetPixel(j, i);
                if (temp.a.Equals(0))
                {
                    if (!GetAlpha(j - 1, i).Equals(0))
                        if (!GetAlpha(j, i + 1).Equals(0))
                            continue;
                    m_PaintPixels[px + 3] = 0;
                }
            }
        }
        //Between.
        for (int i = m_PaintTexHeight - 2; i >= 1; i--)
        {
            for (int j = m_PaintTexWidth - 2; j >= 1; j--)
            {
                px = 4 * j + m_PaintTexWidth * i * 4;
                Color temp = tex.GetPixel(j, i);
                if (temp.a.Equals(0))
                {
                    // Reads the right and upper neighbours from the buffer, so this pass's own
                    // changes carry on leftwards as the other passes' do.
                    if (!GetAlpha(j + 1, i).Equals(0))
                        if (!GetAlpha(j, i + 1).Equals(0))
                            continue;
                    m_PaintPixels[px + 3] = 0;                  
                }              
            }
        }
        m_NeedUpdate = true;
        // Uploads once, when all four sweeps are done, so the mask shows in the same frame.
        UpdateTexture();
    }

    //Create the paint material and mesh, set the size.
    public void CreatePaint()
    {
        //Create the paint material, choose the shader "Magic Paint", set the paint texture.
        Material newMaterial = new Material(Shader.Find("Magic Paint"));
        // The shader needs a _PaintTex property. Shader.Find returns null when no shader of that
        // name is found.
        newMaterial.SetTexture("_PaintTex", _PaintTexture);
        // This object needs a Renderer, a MeshFilter and a MeshCollider.
        gameObject.GetComponent<Renderer>().sharedMaterial = newMaterial;

        //Create the paint mesh, set the size.
        Mesh newMesh = new Mesh();
        gameObject.GetComponent<MeshFilter>().sharedMesh = newMesh;
        newMesh.name = "Mesh Filter";
        // 0.01 world units per texture pixel: a 512×256 texture gives a 5.12 × 2.56 quad centred
        // on the object's origin.
        float halfMeshWidth = 0.01f * _PaintTexture.width / 2;
        float halfMeshHeight = 0.01f * _PaintTexture.height / 2;
        // Corners go bottom-left, top-left, top-right, bottom-right, matching the UVs below, so UV
        // (0, 0) is canvas pixel (0, 0).
        newMesh.vertices = new Vector3[] { new Vector3(-halfMeshWidth, -halfMeshHeight, 0), new Vector3(-halfMeshWidth, halfMeshHeight, 0), new Vector3(halfMeshWidth, halfMeshHeight, 0), new Vector3(halfMeshWidth, -halfMeshHeight, 0) };
        newMesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        // Two triangles wound clockwise as seen from −z, so the front faces a camera looking along
        // +z.
        newMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        newMesh.RecalculateNormals();
        newMesh.tangents = new Vector4[] { new Vector4(1, 0, 0, -1), new Vector4(1, 0, 0, -1), new Vector4(1, 0, 0, -1), new Vector4(1, 0, 0, -1) };
        MeshCollider col = gameObject.GetComponent<MeshCollider>();
        // Sharing the mesh with the collider is what makes raycasts report textureCoord on this
        // surface.
        col.sharedMesh = newMesh;
    }

    //Rotate the pixels data.
    private PixelsData RotatePixels(byte[] pixels, int width, int height, float angle)
    {
        //Get 4 corners point.
        Vector2 uVector = new Vector2(-(width - 1) / 2f, (height - 1) / 2f);
        // Corners are taken relative to the image centre. Rotating them gives the box that holds
        // the rotated image.
        Vector2 vVector = new Vector2((width - 1) / 2f, (height - 1) / 2f);
        Vector2 xVector = new Vector2(-(width - 1) / 2f, -(height - 1) / 2f);
        Vector2 yVector = new Vector2((width - 1) / 2f, -(height - 1) / 2f);
        //Rotate the 4 points on the angle, this is a matrix of Euclidean plane view transformations.
        Vector2 a = new Vector2((Mathf.Cos(angle) * uVector.x) + (Mathf.Sin(angle) * uVector.y), (-Mathf.Sin(angle) * uVector.x) + (Mathf.Cos(angle) * uVector.y));
        Vector2 b = new Vector2((Mathf.Cos(angle) * vVector.x) + (Mathf.Sin(angle) * vVector.y), (-Mathf.Sin(angle) * vVector.x) + (Mathf.Cos(angle) * vVector.y));
        Vector2 c = new Vector2((Mathf.Cos(angle) * xVector.x) + (Mathf.Sin(angle) * xVector.y), (-Mathf.Sin(angle) * xVector.x) + (Mathf.Cos(angle) * xVector.y));
        Vector2 d = new Vector2((Mathf.Cos(angle) * yVector.x) + (Mathf.Sin(angle) * yVector.y), (-Mathf.Sin(angle) * yVector.x) + (Mathf.Cos(angle) * yVector.y));
        //Calculate the new image width and height.
        int newWidth = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(d.x - a.x), Mathf.Abs(c.x - b.x)));
        // For a 10×10 image at 45°, the rotated corners reach about ±6.36 on each axis, so the
        // output is 13×13.
        int newHeight = Mathf.CeilToInt(Mathf.Max(Mathf.Abs((d.y - a.y)), Mathf.Abs(c.y - b.y)));
        //Calculate the edges of the new image.
        float tx = (-0.5f * newWidth * Mathf.Cos(angle)) - (0.5f * newHeight * Mathf.Sin(angle)) + (0.5f * width);
        float ty = (0.5f * newWidth * Mathf.Sin(angle)) - (0.5f * newHeight * Mathf.Cos(angle)) + (0.5f * height);
        //Create a new pixels byte.
        byte[] outData = new byte[newWidth * newHeight * 4];
        // outData starts as all zeros, so any output pixel with no source stays fully transparent.
        int outDataIndex = 0, x0, x1, y0, y1;
        Vector2 s, xy00, xy10, xy01, xy11;
        int index00, index10, index01, index11;
        Color32 rgb, rgb00, rgb10, rgb01, rgb11;
        //Go through every rotated pixel.
        for (int i = 0; i < newHeight; i++)
        {
            for (int j = 0; j < newWidth; j++)
            {
                //Calculate the source position of the go through position on a images that rotated angle.
                s.x = j * Mathf.Cos(angle) + i * Mathf.Sin(angle) + tx;
                // Inverse mapping: each output pixel looks up where it came from in the source, so
                // the output has no holes.
                s.y = -(j * Mathf.Sin(angle)) + i * Mathf.Cos(angle) + ty;

                //If the source position is outside of the origin image, then this position on the new image is transparent.
                if (s.x < 0 || s.x >= width || s.y < 0 || s.y >= height)
                {
                    outDataIndex += 4;
                    continue;
                }

                // Bilinear weights from the fractional parts, which sum to 1. With xdif 0.25 and
                // ydif 0.5: perc1 is 0.375 for (x0, y1), perc2 0.125 for (x1, y1), perc3 0.375 for
                // (x0, y0) and perc4 0.125 for (x1, y0).
                float xdif = s.x % 1;
                float ydif = s.y % 1;
                float perc1 = (1 - xdif) * ydif;
                float perc2 = xdif * ydif;
                float perc3 = (1 - xdif) * (1 - ydif);
                float perc4 = xdif * (1 - ydif);

                // Clamping keeps the four neighbours inside the source at the last row and column,
                // where CeilToInt could step one past it.
                x0 = Mathf.Clamp(Mathf.FloorToInt(s.x), 0, width - 1);
                x1 = Mathf.Clamp(Mathf.CeilToInt(s.x), 0, width - 1);
                y0 = Mathf.Clamp(Mathf.FloorToInt(s.y), 0, height - 1);
                y1 = Mathf.Clamp(Mathf.CeilToInt(s.y), 0, height - 1);

                xy00 = new Vector2(x0, y1);
                xy10 = new Vector2(x1, y1);
                xy01 = new Vector2(x0, y0);
                xy11 = new Vector2(x1, y0);
                index00 = (int)(width * xy00.y + xy00.x) * 4;
                index10 = (int)(width * xy10.y + xy10.x) * 4;
                index01 = (int)(width * xy01.y + xy01.x) * 4;
                index11 = (int)(width * xy11.y + xy11.x) * 4;

                //Get the 4 pixels to interpolate.
                rgb00 = new Color32(pixels[index00], pixels[index00 + 1], pixels[index00 + 2], pixels[index00 + 3]);
                rgb10 = new Color32(pixels[index10], pixels[index10 + 1], pixels[index10 + 2], pixels[index10 + 3]);
                rgb01 = new Color32(pixels[index01], pixels[index01 + 1], pixels[index01 + 2], pixels[index01 + 3]);
                rgb11 = new Color32(pixels[index11], pixels[index11 + 1], pixels[index11 + 2], pixels[index11 + 3]);

                //Put the pixel to the new image.
                rgb.r = (byte)(perc1 * rgb00.r + perc2 * rgb10.r + perc3 * rgb01.r + perc4 * rgb11.r);
                rgb.g = (byte)(perc1 * rgb00.g + perc2 * rgb10.g + perc3 * rgb01.g + perc4 * rgb11.g);
                rgb.b = (byte)(perc1 * rgb00.b + perc2 * rgb10.b + perc3 * rgb01.b + perc4 * rgb11.b);
                rgb.a = (byte)(perc1 * rgb00.a + perc2 * rgb10.a + perc3 * rgb01.a + perc4 * rgb11.a);
                outData[outDataIndex] = rgb.r;
                outData[outDataIndex + 1] = rgb.g;
                outData[outDataIndex + 2] = rgb.b;
                outData[outDataIndex + 3] = rgb.a;
                outDataIndex += 4;          
            }
        }
        // Returns a new buffer; the input array is only read.
        return new PixelsData(outData, newWidth, newHeight);
    }

    //Scale the pixels data.
    private PixelsData ScalePixels(byte[] pixels, int width, int height, float rate)
    {
        // The output size rounds up: 40 pixels at rate 0.6 gives 24.
        int newWidth = Mathf.CeilToInt(width * rate);
        int newHeight = Mathf.CeilToInt(height * rate);
        byte[] outPixels = new byte[newWidth * newHeight * 4];
        int outPixelIndex = 0;
        Vector2 pos;
        int index;
        for (int i = 0; i < newHeight; i++)
        {
            for (int j = 0; j < newWidth; j++)
            {
                // Nearest-neighbour lookup with a rounded-up source index, clamped to the image.
                // Output column 10 at rate 0.6 reads source column ceil(16.67) = 17.
                pos.x = Mathf.Clamp(Mathf.CeilToInt(j / rate), 0, width - 1);
                pos.y = Mathf.Clamp(Mathf.CeilToInt(i / rate), 0, height - 1);
                index = (int)(width * pos.y + pos.x) * 4;
                outPixels[outPixelIndex] = pixels[index];
                outPixels[outPixelIndex + 1] = pixels[index + 1];
                outPixels[outPixelIndex + 2] = pixels[index + 2];
                outPixels[outPixelIndex + 3] = pixels[index + 3];
                outPixelIndex += 4;
            }
        }
        // Returns a new buffer; the input array is only read.
        return new PixelsData(outPixels, newWidth, newHeight);
    }

    //Clear the paint by the special color.
    public void Clear(Color32 color)
    {
        int ii = 0;
        for(int i=0;i<m_PaintTexHeight;i++)
        {
            for(int j=0;j<m_PaintTexWidth;j++)
            {
                // Only unmasked pixels take the colour, and alpha is never changed, so masked
                // areas stay masked.
                if(m_PaintPixels[ii+3]!=0)
                {
                    m_PaintPixels[ii] = color.r;
                    m_PaintPixels[ii + 1] = color.g;
                    m_PaintPixels[ii + 2] = color.b;
                }                
                ii += 4;
            }
        }
        m_NeedUpdate = true;
        // Uploads at once, so the texture is current when this returns.
        UpdateTexture();
    }

    //Clear the paint.
    public void Clear()
    {
        int ii = 0;
        for (int i = 0; i < m_PaintTexHeight; i++)
        {
            for (int j = 0; j < m_PaintTexWidth; j++)
            {
                if (m_PaintPixels[ii + 3] != 0)
                {
                    // Restores RGB from the snapshot taken when the texture was read. Masked
                    // pixels keep whatever RGB they had.
                    m_PaintPixels[ii] = m_ClearPixels[ii];
                    m_PaintPixels[ii + 1] = m_ClearPixels[ii + 1];
                    m_PaintPixels[ii + 2] = m_ClearPixels[ii + 2];
                }
                ii += 4;
            }
        }
        m_NeedUpdate = true;
        UpdateTexture();
    }

    //Get the paint texture.
    public Texture2D GetPaintTexture()
    {
        // The texture holds strokes only up to the last UpdateTexture upload.
        return _PaintTexture;
    }

    //Set the paint texture.
    public void SetPaintTexture(Texture2D tex)
    {
        // Assigned first, because CreatePaint and ReadPaintTex both read the size of
        // _PaintTexture. A new material and mesh are made on each call, while the brush and wipe
        // buffers are kept, so m_WipePixels stays the size of the canvas it was read for.
        _PaintTexture = tex;
        CreatePaint();
        ReadPaintTex(tex);
    }

    //Pre read the bytes from a texture.
    public byte[] PreReadTex(Texture2D tex)
    {
        // Same tiling as ReadWipeTex, but returned instead of stored, for the byte[] overloads of
        // UseRail, UseSand and UsePattern. The result fits only a canvas of the size this ran
        // with.
        byte[] pixels = new byte[m_PaintTexWidth * m_PaintTexHeight * 4];
        int ii = 0;
        for (int i = 0; i < m_PaintTexHeight; i++)
        {
            for (int j = 0; j < m_PaintTexWidth; j++)
            {
                Color32 temp = tex.GetPixel(j % tex.width, i % tex.height);
                pixels[ii] = temp.r;
                pixels[ii + 1] = temp.g;
                pixels[ii + 2] = temp.b;
                pixels[ii + 3] = temp.a;
                ii += 4;
            }
        }
        return pixels;
    }

    /// <summary>
    /// Interface.
    /// </summary>
    //Get the current color.
    public Color32 GetColor()
    {
        return _PaintColor;
    }

    //Set the current color.
    public void SetColor(Color32 color)
    {
        // Ignored in Paster mode, so the paster image keeps its own colours.
        if (_DrawMode == DrawMode.Paster) return;
        if (m_ParticlePS) m_ParticlePS.startColor = color;
        _PaintColor = color;
        // Recolours the current brush in place, keeping its alpha shape.
        ApplyColorToBrush(_PaintColor);
    }

    //Set the current color with sub colors.
    public void SetColor(Color32 mainColor, Color32[] subColors)
    {
        if (_DrawMode == DrawMode.Paster) return;
        if (m_ParticlePS) m_ParticlePS.startColor = mainColor;
        _PaintColor = mainColor;
        // The array is stored, not copied, so later edits by the caller change the colours that
        // are used.
        m_CustomColors = subColors;
        ApplyColorToBrush(_PaintColor);
    }

    //Set the current particle with prefab.
    public void SetParticle(GameObject particlePrefab = null)
    {
        //Destroy the older particle.
        DestroyImmediate(m_ParticleGO);

        //If given the particle prefab, then instantiate a particle with this prefab.
        if (particlePrefab != null)
        {
            // The root of the prefab needs a ParticleSystem, which is used right away. The
            // instance is parented here, so it follows this object.
            m_ParticleGO = Instantiate(particlePrefab) as GameObject;
            m_ParticleGO.transform.parent = transform;
            m_ParticlePS = m_ParticleGO.GetComponent<ParticleSystem>();
            m_ParticleTra = m_ParticleGO.transform;
            m_ParticlePS.Stop();
            m_ParticlePS.startColor = _PaintColor;
            // The prefab's emission rate is saved and the live rate set to 0, so particles appear
            // only while a stroke is drawn.
            m_ParticleStartRate = m_ParticlePS.emissionRate;
            m_ParticlePS.emissionRate = 0;
            return;
        }
        else
        {
            // With no prefab, load the mode's default from Resources and call again with it.
            // Paster and Pattern have no default, so they end up with no particle.
            GameObject temp = null;
            //Select the different mode to create the different particle system.
            switch (_DrawMode)
            {
                case DrawMode.Pencil: temp=Resources.Load("Magic Paint/PencilParticle") as GameObject; break;
                case DrawMode.Brush:
                case DrawMode.Sand:
                case DrawMode.Rainbow:temp = Resources.Load("Magic Paint/BrushParticle") as GameObject; break;
                case DrawMode.Spray: temp = Resources.Load("Magic Paint/SprayParticle") as GameObject; break;
                case DrawMode.Scatter:
                case DrawMode.ScatterPro: temp = Resources.Load("Magic Paint/ScatterParticle") as GameObject; break;
                case DrawMode.Rail: temp = Resources.Load("Magic Paint/WipeParticle") as GameObject; break;
            }
            if(temp)SetParticle(temp);
        }
    }

    //Set the current audio with clip.
    public void SetAudio(AudioClip audioClip = null)
    {
        //Create a new audio source, set the audio clip on it.
        if (!m_AudioGO)
        {
            // The audio child is made once and reused across mode changes.
            m_AudioGO = new GameObject("Audio");
            m_AudioGO.transform.parent = transform;
            m_AudioSource = m_AudioGO.AddComponent<AudioSource>();
            m_AudioSource.playOnAwake = false;
        }
        // With no clip given, use the mode's default. Paster and Pattern have none and leave the
        // source without a clip.
        if(audioClip==null)
        {
            switch (_DrawMode)
            {
                case DrawMode.Pencil: audioClip = Resources.Load("Magic Paint/pencil") as AudioClip; break;
                case DrawMode.Brush:
                case DrawMode.Sand:
                case DrawMode.Rainbow: audioClip = Resources.Load("Magic Paint/brush") as AudioClip; break;
                case DrawMode.Spray:
                case DrawMode.Scatter:
                case DrawMode.ScatterPro:
                case DrawMode.Rail: audioClip = Resources.Load("Magic Paint/spray") as AudioClip; break;
            }
        }
        m_AudioSource.clip = audioClip;
        // Looping, so the sound lasts for the whole stroke until a release or Pause stops it.
        m_AudioSource.loop = true;        
    }

    //Pencil mode.
    public void UsePencil(int brushSize = 5)
    {
        // Keeps the current colour.
        UsePencil(_PaintColor, brushSize);
    }

    public void UsePencil(Color32 color, int brushSize, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        // The mode is set first, so SetParticle and SetAudio pick this mode's defaults and
        // SetColor is not blocked by the Paster check.
        _DrawMode = DrawMode.Pencil;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        int ii = 0;
        // Disc brush in a square with sides of 2 × brushSize, centred on the pointer by half-sizes
        // equal to brushSize.
        m_BrushHeight = m_BrushWidth=2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf=brushSize;
        m_BrushPixels = new byte[length * length*4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                // Inside test against the circle of radius brushSize around (brushSize,
                // brushSize). With brushSize 5, (1, 5) gives 16 < 25 and is inside, while (0, 5)
                // gives 25 and is not. Pixels outside keep alpha 0 and are never stamped.
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = color.r;
                    m_BrushPixels[ii+1] = color.g;
                    m_BrushPixels[ii+2] = color.b;
                    m_BrushPixels[ii+3] = color.a;
                }
            }
        }
        // Called last, so the new particle from SetParticle also takes this colour.
        SetColor(color);
    }

    //Brush mode.
    public void UseBrush(Texture2D tex)
    {
        UseBrush(tex, _PaintColor);
    }

    public void UseBrush(Texture2D tex, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Brush;
        // Fixed at 5 here. The stamp size comes from the texture, and 5 only sets the line
        // threshold and stamp spacing.
        _BrushSize = 5;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        SetColor(color);
    }

    //Rainbow mode.
    public void UseRainbow(Texture2D tex, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Rainbow;
        _BrushSize = 5;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        // The colour walk starts from the current paint colour.
        m_RainbowColor = _PaintColor;
        SetColor(m_RainbowColor);
    }

    public void UseRainbow(int brushSize, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Rainbow;
        // _BrushSize, and with it the line spacing, is 5 whatever brushSize is; brushSize only
        // sets the disc radius.
        _BrushSize = 5;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        m_RainbowColor = _PaintColor;        
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = m_RainbowColor.r;
                    m_BrushPixels[ii + 1] = m_RainbowColor.g;
                    m_BrushPixels[ii + 2] = m_RainbowColor.b;
                    m_BrushPixels[ii + 3] = m_RainbowColor.a;
                }
            }
        }
        SetColor(m_RainbowColor);
    }

    //Spray mode.
    public void UseSpray(Texture2D tex)
    {
        UseSpray(tex, _PaintColor);
    }

    public void UseSpray(Texture2D tex, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        // _BrushSize is left as the previous mode set it, so the line threshold and spacing carry
        // over.
        _DrawMode = DrawMode.Spray;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        SetColor(color);
    }

    //Scatter mode.
    public void UseScatter(Texture2D tex, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Scatter;
        // Both flags are reset, so a previous ScatterPro or custom-colour setup does not carry
        // into this mode.
        m_NeedMultBrushes = false;
        m_NeedCustomColors = false;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        SetColor(_PaintColor);
    }

    public void UseScatter(Texture2D tex, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Scatter;
        m_NeedMultBrushes = false;
        m_NeedCustomColors = false;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        SetColor(color);
    }

    public void UseScatter(Texture2D tex, Color32[] colors, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Scatter;
        m_NeedMultBrushes = false;
        // Random colours for each stamp come from colors. SetColor is not called, so the brush
        // keeps the texture's colours until the first stamp recolours it.
        m_NeedCustomColors = true;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        m_CustomColors = colors;
        ReadBrushTex(tex);
    }

    //ScatterPro mode.
    public void UseScatterPro(Texture2D tex, Color32 color,float rotateValue,float scaleValue, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.ScatterPro;
        m_NeedMultBrushes = false;
        m_NeedCustomColors = false;
        // rotateValue 0.5 lets stamps turn up to about ±1.57 radians. scaleValue 1 lets them
        // shrink to 0.2 of their size.
        m_RotateValue = rotateValue;
        m_ScaleValue = scaleValue;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        SetColor(color);
    }

    public void UseScatterPro(Texture2D tex, Color32[] colors, float rotateValue, float scaleValue, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.ScatterPro;
        m_NeedMultBrushes = false;
        m_NeedCustomColors = true;
        m_RotateValue = rotateValue;
        m_ScaleValue = scaleValue;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadBrushTex(tex);
        // Keeps the current main colour and stores colors for the per-stamp picks.
        SetColor(_PaintColor, colors);
    }

    public void UseScatterPro(Texture2D[] texes, Color32 color, float rotateValue, float scaleValue, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.ScatterPro;
        // Multi-brush: each stamp picks one of texes and leaves m_BrushPixels as it was.
        m_NeedMultBrushes = true;
        m_NeedCustomColors = false;
        m_RotateValue = rotateValue;
        m_ScaleValue = scaleValue;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadMultBrushTex(texes);
        SetColor(color);
    }

    public void UseScatterPro(Texture2D[] texes, Color32[] colors, float rotateValue, float scaleValue, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.ScatterPro;
        m_NeedMultBrushes = true;
        m_NeedCustomColors = true;
        m_RotateValue = rotateValue;
        m_ScaleValue = scaleValue;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadMultBrushTex(texes);
        SetColor(_PaintColor, colors);
    }

    //Paster mode.
    public void UsePaster(Texture2D tex, bool autoPaster = true)
    {
        // No SetParticle, SetAudio or SetColor call here. The drawing code skips effects in Paster
        // mode, and the image keeps its own colours.
        _DrawMode = DrawMode.Paster;
        m_AutoPaster = autoPaster;
        ReadBrushTex(tex);
    }

    public void Paster(Vector3 pos,float delay = 0)
    {
        // Places the image at a world position. The position is projected to the screen and cast
        // from the main camera, so the image lands where that point appears on the canvas. Nothing
        // happens outside Paster mode or when the ray misses this object.
        if (_DrawMode != DrawMode.Paster) return;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pos)), out m_Hit, Mathf.Infinity))
            return;
        if (m_Hit.transform != transform) return;
        m_UVPos = m_Hit.textureCoord;
        m_UVPos.x *= m_PaintTexWidth;
        m_UVPos.y *= m_PaintTexHeight;

        //Get the target position.
        int px = (int)m_UVPos.x;
        int py = (int)m_UVPos.y;
        // m_UVPos moves but m_LastUVPos does not. The next line step finds no Paster case and only
        // moves m_LastUVPos up to m_UVPos.
        DrawBrush(px, py);
    }

    //Wipe - Rail mode.
    public void UseRail(Texture2D tex,int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        // The default of 20 gives a 40×40 disc. The disc is opaque white and only marks where a
        // stamp may land, since DrawRailBrush takes its colour from _PaintColor and its strength
        // from the wipe image.
        _DrawMode = DrawMode.Rail;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        // Needs the canvas size read first; the wipe image is tiled or cropped to fit it.
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseRail(Texture2D tex,int brushSize,Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Rail;
        // _PaintColor is assigned before SetParticle, so a new particle takes this colour.
        // SetColor is not called, and the brush RGB goes unused in this mode.
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseRail(byte[] pixels, int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Rail;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        // pixels is stored by reference and indexed with canvas offsets, so it has to hold width ×
        // height × 4 bytes for the current canvas, as PreReadTex returns.
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseRail(byte[] pixels, int brushSize, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Rail;
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        // Same layout rule for pixels as the overload above.
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    //Sand mode.
    public void UseSand(Texture2D tex, int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        // Same disc setup as UseRail. DrawSandBrush tints by the red channel of the wipe image.
        _DrawMode = DrawMode.Sand;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseSand(Texture2D tex, int brushSize, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Sand;
        // _PaintColor is set before SetParticle, as in UseRail.
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseSand(byte[] pixels, int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Sand;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        // As in UseRail, pixels has to be canvas-sized and is stored by reference.
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UseSand(byte[] pixels, int brushSize, Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Sand;
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    //Pattern mode.
    public void UsePattern(Texture2D tex, int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        // Same disc setup as UseRail. DrawPatternBrush copies the pattern's colours, so only the
        // disc and the pattern alpha shape the stamp.
        _DrawMode = DrawMode.Pattern;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }
    public void UsePattern(Texture2D tex, int brushSize,Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Pattern;
        // The colour only reaches _PaintColor and the particle tint; the stamp takes its colours
        // from the pattern.
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        ReadWipeTex(tex);
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UsePattern(byte[] pixels, int brushSize = 20, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Pattern;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        // pixels has to be canvas-sized, as in UseRail.
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    public void UsePattern(byte[] pixels, int brushSize,Color32 color, GameObject particlePrefab = null, AudioClip audioClip = null)
    {
        _DrawMode = DrawMode.Pattern;
        _PaintColor = color;
        _BrushSize = brushSize;
        SetParticle(particlePrefab);
        SetAudio(audioClip);
        m_WipePixels = pixels;
        int ii = 0;
        m_BrushHeight = m_BrushWidth = 2 * brushSize;
        int length = m_BrushWidth;
        m_BrushHeightHalf = m_BrushWidthHalf = brushSize;
        m_BrushPixels = new byte[length * length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if ((j - brushSize) * (j - brushSize) + (i - brushSize) * (i - brushSize) < (brushSize * brushSize))
                {
                    ii = (length * i + j) * 4;
                    m_BrushPixels[ii] = 255;
                    m_BrushPixels[ii + 1] = 255;
                    m_BrushPixels[ii + 2] = 255;
                    m_BrushPixels[ii + 3] = 255;
                }
            }
        }
    }

    //Pause the paint.
    public void Pause()
    {
        // Checked at the start of MousePaint and TouchPaint, and reported by _CanPaint.
        m_IsPause = true;
        // A release while paused is not read, so the drawing effects stop now; the next stroke
        // after Resume plays them again.
        if (m_ParticleGO)
        {
            if (m_ParticlePS.isPlaying) m_ParticlePS.Stop();
            m_ParticlePS.emissionRate = 0;
        }
        if (m_AudioSource.isPlaying)
        {
            m_AudioSource.Stop();
        }
    }

    //Resume the paint.
    public void Resume()
    {
        // Painting restarts on the next Update, and the particle and sound start again with the
        // next drawing frame.
        m_IsPause = false;
    }
}
