// The shader that MagicPaint.CreatePaint finds by name: shows _PaintTex with its alpha.
Shader "Magic Paint"
{
    Properties
    {
        _PaintTex ("Paint Texture", 2D) = "white" {}
    }
    SubShader
    {
        Tags { "Queue" = "Transparent" "RenderType" = "Transparent" }
        Blend SrcAlpha OneMinusSrcAlpha
        ZWrite Off
        Pass
        {
            SetTexture [_PaintTex] { combine texture }
        }
    }
}
