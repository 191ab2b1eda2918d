/*
 * Keeps a single press flag for the puzzle field. Update caches the mouse position every frame.
 * UpdateSelf, when called, turns a press inside the playable grid area into Touch, and any release
 * clears it.
 */
using UnityEngine;

public class GameFieldInputManager : SingletonMonoBehaviour<GameFieldInputManager>
{
    private bool m_Touch;
    public bool Touch
    {
        get { return m_Touch; }
    }
    
    private Vector3 m_TouchPosition;
    public Vector3 TouchPosition
    {
        get { return m_TouchPosition; }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        m_TouchPosition = Input.mousePosition;
    }

	public void Initialize()
	{
	}

    public void OnUpdate()
	{
	}

    public void UpdateSelf()
    {
        GameFieldParam fieldParam = SingletonMonoBehaviour<GameFieldParam>.Instance;
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pos = m_TouchPosition;
            // The row is measured in cells from the scaled field origin. With offset_y 0 and
            // bheight 90, a press at y 200 gives 2.2, which is accepted when the valid bottom
            // index is 2 or less and the row is below 8.
            float iy = (pos.y - fieldParam.offset_y) / fieldParam.bheight;

            if (0 <= iy)
            {
                float ix = (pos.x - fieldParam.offset_x) / fieldParam.bwidth;
                float y = iy;
                int bottomIndex = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
                if (ix >= 0 && ix < GameFieldParam.PUZZLE_GRID_MAX_X && y >= bottomIndex && y < 8)
                {
                    Down();
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Cancel();
        }
    }

    public void Down()
    {
        m_Touch = true;
    }

    public void Cancel()
    {
        m_Touch = false;
    }
}
