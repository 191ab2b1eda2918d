/*
 * Holds the grid size and the field's layout metrics, both as base values and as screen-pixel
 * values that Update recomputes every frame from the screen size. Helpers map a cell to a local,
 * screen or world position, and a screen point back to a cell.
 */
using UnityEngine;

public class GameFieldParam : SingletonMonoBehaviour<GameFieldParam>
{
	public const int PUZZLE_GRID_MAX_X = 7;
	public const int PUZZLE_GRID_MAX_Y = 9;
	public const float PUZZLE_GRID_ADJUST_OFS_Y = 152.0f;

	/// <summary>
	/// Fields with an underscore hold base values. offset_x, offset_y, bwidth and bheight are
	/// overwritten by updateScale every frame.
	/// </summary>
	private float _offset_x = 0;
	private float _offset_lx = 5.0f;
	private float _offset_ly = 0;
	private float _offset_y = 0;
	private float _bwidth = 90.0f;
	private float _bheight = 90.0f;
    private float _grid_width = 90.0f;
    private float _grid_height = 90.0f;
	private float _rateW;
	private float _rateH;
	public float offset_lx
	{
		set{ _offset_lx = value; }
		get{ return _offset_lx; }
	}

	public float offset_x
	{
		set{ _offset_x = value;	}
		get{ return _offset_x;}
	}

	public float offset_ly
	{
		set{ _offset_ly = value; }
		get{ return _offset_ly; }
	}

	public float offset_y
	{
		set{ _offset_y = value;	}
		get{ return _offset_y;}
	}

	public float bwidth
	{
		set{ _bwidth = value;	}
		get{ return _bwidth;}
	}

	public float bheight
	{
		set{ _bheight = value; }
		get{ return _bheight; }
	}

	public float grid_width
	{
		set{ _grid_width = value; }
		get{ return _grid_width; }
	}
	public float grid_height
	{
		set { _grid_height = value; }
		get { return _grid_height;}
	}

	public float rateW
	{
		set{_rateW = value;	}
		get{return _rateW;}
	}

	public float rateH
	{
		set{_rateH = value;	}
		get{return _rateH;}
	}

	// Update is called once per frame
	void Update ()
	{
	    updateScale();
	}

    void updateScale()
    {
	    // The scale is the screen height over RootViewController.screenHeight. When the two are
	    // equal a cell is 90 px, and a screen twice as tall gives 180 px.
	    float h = (float)Screen.height / (float)RootViewController.screenHeight;
        bwidth = grid_width * h;
        bheight = grid_height * h;
        rateH = h;
        rateW = Screen.width / 640.0f;
        // With LockAspect2x3 the horizontal offset comes from the screen width and fixed
        // constants, scaled by h. Otherwise it is offset_lx scaled by h.
        if (RootViewController.LockAspect2x3)
        {
	        float h2 = Screen.width * (1136.0f / (float)Screen.height);
	        float ofs = (h2 - Screen.width) / 2f;
            offset_x = ((Screen.width - 630) / 2 + ofs) * h;
        }
        else
        {
            offset_x = offset_lx * h;
        }
        offset_y = offset_ly * h;
	}

	public Vector2 getLocalPosition(int GridX, int GridY)
	{
		// Uses base values and returns the cell centre, so with the defaults cell (0, 0) is at
		// (50, 45).
		return new Vector2(_offset_lx + GridX * _grid_width + _grid_width * 0.5f, _offset_ly + GridY * _grid_height + _grid_height * 0.5f);
	}

    public Vector2 getLocalPosition(float GridX, float GridY)
    {
        return new Vector2(_offset_lx + GridX * _grid_width + _grid_width * 0.5f, _offset_ly + GridY * _grid_height + _grid_height * 0.5f);
    }

    public Vector2 getBlockPos(int x, int y)
    {
        // The same cell centre in screen pixels, computed from the scaled values.
        return new Vector2(offset_x + x * bwidth + bwidth * 0.5f,
            offset_y + y * bheight + bheight * 0.5f);
    }

	public Vector3 getGridScreenToWorldPoint(int GridX, int GridY)
	{
		Vector2 position = getBlockPos (GridX, GridY);
		return SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint (position);
	}

	public float getCenterToTouchDist(int x, int y, Vector2 touchPos)
    {
        Vector2 v = getBlockPos(x,y);
        return Vector2.Distance(v, touchPos);
    }
	public Vector2 getScreenToBlockPos(Vector2 touchPos)
	{
		float dx = (touchPos.x - offset_x) / bwidth;
        float dy = (touchPos.y - offset_y) / bheight;

		int x = (int)dx;
		// The dx < 0 test is needed because the cast truncates toward zero, so -0.5 would
		// otherwise become column 0. Each axis that is out of range becomes -1 on its own.
		if (dx < 0 || x >= GameFieldParam.PUZZLE_GRID_MAX_X)
		{
			x = -1;
		}

		int y = (int)dy;
		if (dy < 0 || y >= GameFieldParam.PUZZLE_GRID_MAX_Y)
		{
			y = -1;
		}

		return new Vector2(x, y);
	}

    public Vector3 NguiWP2WP(Vector3 pos)
    {
        // Projects the point to the screen through the NGUI camera, then back into the main
        // camera's world at z -4.
        Vector3 nguivec = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.WorldToScreenPoint(pos);
        return SingletonMonoBehaviour<GameSystem>.Instance.field.Cam.ScreenToWorldPoint(new Vector3(nguivec.x, nguivec.y, -4));
    }
}
