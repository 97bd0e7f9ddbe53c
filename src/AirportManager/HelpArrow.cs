/*
 * Places a HUD arrow sprite beside a stage element found by label and, when pointing, makes it bob
 * toward and away from that element. MakeArrow resolves the target and sets up the sprite. Until a
 * target is found, update has no visible effect.
 */
using UnityEngine;

public class HelpArrow : Element2D
{
	public static string NAME = "HelpArrowID";

	public Element2D target;

	private float arrowSpeed = 60f;

	private float pointDistance = 30f;

	private string _pointAtLabel;

	private float _rotation;

	private float _distance;

	private float _currDistance;

	private bool _pointing;

	public HelpArrow(string pointAtLabel, float rot, float distance = 20f, bool pointing = true)
	{
		this._pointAtLabel = pointAtLabel;
		this._rotation = rot;
		// The animated distance starts at the resting distance, so bobbing begins from the closest
		// point.
		this._distance = (this._currDistance = distance);
		this._pointing = pointing;
		this.nameID = HelpArrow.NAME;
	}

	public void MakeArrow()
	{
		this.target = AMCore.Instance.hudManager.stage.getObjectByname(this._pointAtLabel);
		if (this.target != null)
		{
			this.InitElement2D(new Vector2(this.target.screenCoordinates.x, this.target.screenCoordinates.y), AMCore.Instance.libraries.interfaceGUI.help_arrow);
			this.rotationPivot = new Vector2((float)(AMCore.Instance.libraries.interfaceGUI.help_arrow.width / 2), 0f);
			this.moveAwayFrom(this._distance);
			this.rotation = this._rotation;
			// The arrow is created hidden while the store popup or timeline screen is showing.
			if (AMCore.Instance.hudManager.storePopup.isCreated || AMCore.Instance.hudManager.timelineScreen.visible)
			{
				this.visible = false;
			}
		}
		else if (DebugMaster.LOGS_LEVEL >= 1)
		{
			Debug.LogError("HelpArrow target == null");
		}
	}

	private void moveAwayFrom(float distance)
	{
		if (this.target != null)
		{
			// With rotation 90, sin is 1 and cos is 0, so the arrow sits distance units left of
			// the target's centre line, at half its height.
			this.x = this.target.screenCoordinates.x - Mathf.Sin(Mathf.Deg2Rad * this._rotation) * distance - (float)(AMCore.Instance.libraries.interfaceGUI.help_arrow.width / 2) + this.target.width / 2f;
			this.y = this.target.screenCoordinates.y + Mathf.Cos(Mathf.Deg2Rad * this._rotation) * distance + this.target.height / 2f;
		}
	}

	public string targetLabel()
	{
		return this._pointAtLabel;
	}

	internal void update()
	{
		if (this._pointing)
		{
			// The distance swings between _distance and _distance + 30 at 60 units per second,
			// reversing once it passes either bound.
			if (this._currDistance > this._distance + this.pointDistance)
			{
				this.arrowSpeed = -Mathf.Abs(this.arrowSpeed);
			}
			else if (this._currDistance < this._distance)
			{
				this.arrowSpeed = Mathf.Abs(this.arrowSpeed);
			}
			this._currDistance += this.arrowSpeed * Time.deltaTime;
			this.moveAwayFrom(this._currDistance);
		}
	}
}
