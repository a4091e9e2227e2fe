/*
 * Shows one slot's sprite with switchable selection and cursor highlights, and animates its local
 * position. MoveTo records a start, a target and a duration and resets t, and the organize-phase
 * update moves the slot toward the target each frame.
 */
using UnityEngine;

public class Slot : GameBehaviour
{
	//Renderers in order
	public SpriteRenderer contentSprite;
	public SpriteRenderer selected;
	public SpriteRenderer cursor;

	private Vector3 originalMoveTarget;
	public Vector3 moveTarget;
	private Vector3 startPos;
	private float lerpDuration;
	private float t = 1.0f;

	void Start()
	{
		SetSelected(false);
		SetCursor(false);
		moveTarget = transform.localPosition;
		originalMoveTarget = moveTarget;
	}

	public void SetContent(Sprite s)
	{
		contentSprite.sprite = s;
	}

	public void SetSelected(bool selected)
	{
		this.selected.enabled = selected;
	}

	public void SetCursor(bool cursor)
	{
		this.cursor.enabled = cursor;
	}

	protected override void	UpdateCoreOrganize()
	{
		if (t < 1.0f)
		{
			transform.localPosition = Vector3.Lerp(startPos, moveTarget, t);
			// Dips the slot downward during the move. At t = 0.5 the offset is 15 units, and at t
			// = 0 or 1 it is 0.
			transform.localPosition -= new Vector3(0, (1-Mathf.Clamp01(Mathf.Abs(0.5f-t))*2) * 15.0f, 0);
			t += (1.0f / lerpDuration) * Time.deltaTime;
		}		
		else
		{
			transform.localPosition = moveTarget;
		}
	}

    public override void StartCoreExecute()
    {
        transform.localPosition = moveTarget;
    }

	public void MoveTo(Vector3 pos, float t)
	{
		// The move starts from the previous target, not the current position.
		startPos = moveTarget;
		moveTarget = pos;
		lerpDuration = t;
		this.t = 0.0f;
	}

	public void ResetMovement()
	{
		moveTarget = originalMoveTarget;
		t = 1.0f;
	}
}
