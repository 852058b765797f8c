/*
 * Shows a single rich-text caption at a position given as percent offsets from the screen centre,
 * with the font sized to fit the screen width. initialize must run before SuperOn or SuperOff so
 * that the GUIText exists on its own object. SetViewPortRect can shrink the reference size to a
 * camera viewport, and isActive tracks whether a caption is set.
 */
using UnityEngine;

/// <summary>
/// テロップのOuter Classです。
/// </summary>
public class TSuper : MonoBehaviour {

	public GUISkin guiskin;
	/// <summary>
	/// true=Activeの場合
	/// </summary>
	[HideInInspector]
	public bool isActive;	
	
	private GameObject superObj;
	private float screenWidth;
	private float screenHeight;
	private GUIText guiText = new GUIText();
	
	void Awake() {
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void initialize() {
		superObj = new GameObject();
        superObj.transform.localPosition = new Vector3(0, 0, 100);
		superObj.AddComponent<GUIText>();
		guiText = superObj.GetComponent<GUIText>();
		guiText.anchor = TextAnchor.MiddleCenter;
		guiText.alignment = TextAlignment.Center;
		guiText.fontSize = 16;
		guiText.richText = true;
		guiText.text = string.Empty;
		superObj.name = "SuperObj";
		guiText.enabled = false;
		isActive = false;
	}
	
	/// <summary>
	/// 対象のカメラのビューポートRectを、正規化した値で取得
	/// </summary>
	public void SetViewPortRect(float width,float height) {
		// width and height are viewport fractions. For example, 0.5 on a 1280 pixel wide screen
		// gives 640, which both positioning and font fitting then use.
		screenWidth = Screen.width * width;
		screenHeight = Screen.height * height;
	}
	
	/// <summary>
	/// テロップオブジェクトの削除
	/// </summary>
	public void deleteAll() {
		Destroy(superObj);
	}
	/// <summary>
	/// テロップ描画
	/// </summary>
	/// <param name="kx">X座標</param>
	/// <param name="ky">Y座標</param>
	/// <param name="ktext">テロップ文字列</param>
	public void SuperOn(float kx, float ky, string ktext) {
		guiText.text = ktext;
		guiText.enabled = true;
        float px, py;
		ConvertXY(kx, ky, out px, out py);
		guiText.pixelOffset = new Vector2(px, py);
		// text次第でfontが変更するのでフォントの最大値を探索
		guiText.fontSize = 50;
		for(int i = guiText.fontSize; i > 0; i--) {
			guiText.fontSize = i;
			Rect textRect = guiText.GetScreenRect();
			if(screenWidth*0.9f > textRect.width) {
				break;
			}
		}
		isActive = true;
	}
	
	/// <summary>
	/// テロップ削除
	/// </summary>
	public void SuperOff() {
		// The GUIText stays enabled; clearing its text is what hides the caption.
		guiText.pixelOffset = new Vector2(0, 0);
		guiText.text = string.Empty;
		isActive = false;
	}
	
	/// <summary>
	/// テロップの表示位置計算
	/// </summary>
	private void ConvertXY(float kx, float ky, out float px, out float py) {
		px = 0;
		py = 0;
		// 登録された%は100倍の値から1/100に対し、画面サイズの1/2を掛け合わせる
		kx *= 0.01f;
		ky *= 0.01f;
		// Example: screenWidth 800 and kx 25 give 400 + 200 = 600 pixels; negative values move the
		// caption left or down.
		px = screenWidth/2 + screenWidth*kx;
		py = screenHeight/2 + screenHeight*ky;
	}
	public void SetLayerName(string layername)
	{
        int _layer = LayerMask.NameToLayer(layername);
		
        SetLayerRecursively(superObj,_layer);
    }
    /// <summary>
    /// Depth-first walk from obj through its transform children; a null root ends the walk.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
	{
        if (null == obj)
		{
            return;
        }
       
        obj.layer = newLayer;
       
        foreach (Transform child in obj.transform)
		{
            if (null == child)
			{
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
