using UnityEngine;

public class TouchControl : MonoBehaviour
{
	// A touch that ends nearer than this to where it began is a tap, not a swipe.
	public float minSwipeDistance=0.5f;
	
	Vector2 startPosition;
	
	/// <summary>
	/// "tap", "left" or "right" when a touch ends this frame, else "". levelBuild asks up to three
	/// times a frame; each answer is worked out from the frame's input alone, so they agree.
	/// </summary>
	public string touchDetected()
	{
		if(Input.touchCount>0)
		{
			Touch touch=Input.GetTouch(0);
			if(touch.phase==TouchPhase.Began)
			{
				startPosition=touch.position;
			}
			if(touch.phase==TouchPhase.Ended)
			{
				Vector2 move=touch.position-startPosition;
				if(move.magnitude<minSwipeDistance)
				{
					return "tap";
				}
				return move.x<0 ? "left" : "right";
			}
		}
		return "";
	}
}
