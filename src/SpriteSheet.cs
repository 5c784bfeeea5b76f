/*
 * Animates a material by stepping its main texture offset through a grid of UvTieX by UvTieY
 * frames at FPS frames per second, with rows counted from the top.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
	public int UvTieX = 1;
	public int UvTieY = 1;
	public int FPS = 10;
	
	private Vector2 _size;
	private Renderer _myRenderer;
	private int _lastIndex = -1;
	
	void Start()
	{
		_size = new Vector2 (1.0f / UvTieX, 1.0f / UvTieY);
		_myRenderer = renderer;
		
		if(_myRenderer == null) enabled = false;
		else ShowFrame();
	}
	
	void Update()
	{
		ShowFrame();
	}

	private void ShowFrame()
	{
		// For example, a 4 by 2 grid at 10 FPS and 0.95 seconds gives index 9, which wraps to 1,
		// so the offset is (0.25, 0.5).
		int index = (int)(Time.timeSinceLevelLoad * FPS) % (UvTieX * UvTieY);
		if(index != _lastIndex)
		{
			int u = index % UvTieX;
			int v = index / UvTieX;
			
			Vector2 offset = new Vector2((u * _size.x),  1.0f - _size.y - (v * _size.y));
			
			_myRenderer.material.SetTextureOffset("_MainTex", offset);
			_myRenderer.material.SetTextureScale("_MainTex", _size);
			
			_lastIndex = index;
		}
	}
}
