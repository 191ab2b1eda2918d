/*
 * Counts a displayed number from StartValue up by Add over CountMax calls to Update, moving
 * Add/CountMax per frame. The value wraps back into [dispMin, dispMax) and LoopCount counts the
 * wraps. On the final frame the value snaps to StartValue+Add, callbackMO fires and the counter
 * ends. GetNowRate and GetEndRate give positions within the range as fractions.
 */
using UnityEngine;

namespace GameResult
{
	public class AnimCount {
		
		/// <summary>コールバック</summary>
		[SerializeField]
		[HideInInspector]
		public  callbackMaxOver		callbackMO = null;
		[SerializeField]
		[HideInInspector]
		public  int				callbackMOParam = 0;
		[SerializeField]
		[HideInInspector]
		public delegate void callbackMaxOver(AnimCount obj, int param);

		int	Min;
		public  int	Max;
		public  int	StartValue;
		public  int	Add;
		public  int	Count;
		
		int	CountMax;
	
		public	bool	bEnd = false;
		
		int seq = 0;
		
		public	int	LoopCount = 0;
		public	bool	bMaxRate = false;

		int	dispNow;
		int	dispMin;
		int	dispMax;
		
		public AnimCount()
		{
		}
	
		~AnimCount()
		{
		}
		
		public void Set(int min, int max, int start, int add, int count)
		{
			StartValue = dispNow	= start;
			Add				= add;
			Min				= min;
			Max				= Mathf.Max(max,1); //0割が発生しないよう１以上に設定する
			CountMax		= count;
			Count			= 0;
			bEnd			= false;
			
			//ここから下は残りが少ないと制御できないので浮いてしまうのを防ぐ
			if( StartValue < Min ) {
				int diff = Max - Min;
				dispMax = Mathf.Max(Max-diff,1);
				dispMin = Mathf.Max(Min-diff,0);
			}
			else {
				dispMax = Max;
				dispMin = Min;
			}
		}
		
		public void Start()
		{
			seq = 1;
		}
		
		public void SetStart(int min, int max, int start, int add, int count)
		{
			Set(min, max, start, add, count);
			Start ();
		}
		
		public bool Update()
		{
			switch(seq)
			{
			case 1:
				// An Add of 0 or less does no animation and fires no callback. bEnd is set on the
				// next Update.
				if( 0 >= Add ) {
					seq++;
					break;
				}
				
				Count++;
				// A CountMax of 0 finishes on the first frame, which also avoids dividing by zero
				// below.
				if( Count >= CountMax || 0 ==CountMax )
				{
					Count = CountMax;
					dispNow = StartValue + Add;
					if (dispNow>=dispMax) {
						// With dispMin 0 and dispMax 100, a value of 130 becomes 30 and LoopCount
						// becomes 1.
						dispNow = (dispNow - dispMin) % (dispMax - dispMin) + dispMin;
						LoopCount++;
					}
					
					bEnd = true;
					seq = 2;
					if( callbackMO != null ) {
						callbackMO(this, callbackMOParam);
					}
					
					break;
				}
				
				// 表記を算出する値は、割ったあとに加算する。
				// 先に加算してから割ると途中でズレが発生する。
				dispNow += (int)((float)Add/CountMax);
				if (dispNow>=dispMax) {
					dispNow = (dispNow - dispMin) % (dispMax - dispMin) + dispMin;
					LoopCount++;
				}
				
				break;
			case 2:
				bEnd = true;
				break;
		  	default:
				break;
			}

		    return !bEnd;
		}
		
		public void Skip()
		{
			// Update increments Count first, so the next Update reaches CountMax and finishes.
			Count = CountMax;
		}

		public bool IsEnd()
		{
			return bEnd;
		}
		
		public int GetNowPoint()
		{
			return dispNow;
		}
		
		public float GetNowRate()
		{
		  	if( bMaxRate )
				return 1.0f;

			if( Max == Min ) {
				return 0.0f;
			}
			
			// With dispMin 0, dispMax 100 and dispNow 25, this returns 0.25.
			return (float)(dispNow - dispMin)/(dispMax - dispMin);
		}

		public float GetEndRate()
		{
		  	if( bMaxRate )
				return 1.0f;

			if( Max == Min ) {
				return 0.0f;
			}
			
			int	EndValue = StartValue + Add;
						
			if(LoopCount > 0)
				EndValue = (EndValue - dispMin) % (dispMax - dispMin) + dispMin;
				
			return (float)(EndValue - dispMin)/(dispMax - dispMin);
		}
	}
}
