/*
 * Draws the outline of one field cell from a bitmask of sides and fits corner pieces where two
 * sides meet. AddLine ORs new bits into the stored code and RefreshGraphics switches on the
 * matching edges. The corner pass then reads which edges are active and either shows a corner or
 * stretches an edge over the gap. Bits are only ever added, so edges and corners are only switched
 * on, never off.
 */
using UnityEngine;

public class FieldOutlineController : MonoBehaviour
{
	public GameObject Top;
	public GameObject TopRight;
	public GameObject Right;
	public GameObject BottomRight;
	public GameObject Bottom;
	public GameObject BottomLeft;
	public GameObject Left;
	public GameObject TopLeft;

	/// <summary>
	/// Side bits: 1 top, 2 right, 4 bottom, 8 left.
	/// </summary>
	private int _lineCode;
	private const float OFFSET = 4;
	private const float OFFSET_POS = 3;

	public void AddLine(int lineCode)
	{
		this._lineCode |= lineCode;
		this.RefreshGraphics();
		// Must follow RefreshGraphics, because the corner pass reads activeInHierarchy of the
		// edges. If this object's own hierarchy is inactive, every edge reads as off.
		this.RefreshCorners();
	}

	private void RefreshGraphics()
	{
		if ((this._lineCode & 1) > 0) {
			this.Top.SetActive(true);
		}
		if ((this._lineCode & 2) > 0) {
			this.Right.SetActive(true);
		}
		if ((this._lineCode & 4) > 0) {
			this.Bottom.SetActive(true);
		}
		if ((this._lineCode & 8) > 0) {
			this.Left.SetActive(true);
		}
	}

	private void RefreshCorners()
	{
		this.RefreshTopCorners();
		this.RefreshBottomCorners();
		RefreshRightCorners();
		this.RefreshLeftCorners();
	}

	/// <summary>
	/// An edge end with no neighbouring side gets no corner. Instead the edge grows by OFFSET and
	/// shifts OFFSET_POS toward that end. Top alone gives size (68, 4) at (0, 31); top with right
	/// gives size (64, 4) at (-3, 31).
	/// </summary>
	private void RefreshTopCorners()
	{
		if (this.Top.activeInHierarchy) {
			Vector2 offset = Vector2.zero;
			Vector3 posOffset = Vector3.zero;
			if (this.Left.activeInHierarchy) {
				this.TopLeft.SetActive(true);
			} else {
				offset += new Vector2(OFFSET, 0);
				posOffset -= new Vector3(OFFSET_POS, 0, 0);
			}
			if (this.Right.activeInHierarchy) {
				this.TopRight.SetActive(true);
			} else {
				offset += new Vector2(OFFSET, 0);
				posOffset += new Vector3(OFFSET_POS, 0, 0);
			}
			
			Top.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(60, OFFSET) + offset;
			Top.transform.localPosition = new Vector3(0,31) + posOffset;
		}
	}
	
	private void RefreshBottomCorners()
	{
		if (this.Bottom.activeInHierarchy) {
			Vector2 offset = Vector2.zero;
			Vector3 posOffset = Vector3.zero;
			if (this.Left.activeInHierarchy) {
				this.BottomLeft.SetActive(true);
			} else {
				offset += new Vector2(OFFSET, 0);
				posOffset -= new Vector3(OFFSET_POS, 0, 0);
			}
			if (this.Right.activeInHierarchy) {
				this.BottomRight.SetActive(true);
			} else {
				offset += new Vector2(OFFSET, 0);
				posOffset += new Vector3(OFFSET_POS, 0, 0);
			}
			Bottom.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(60, OFFSET) + offset;
			Bottom.transform.localPosition = new Vector3(0,-31) + posOffset;
		}
	}
	
	/// <summary>
	/// Vertical edges also grow the first component of dimensions but shift along y. Corner objects
	/// are switched on only by the top and bottom passes.
	/// </summary>
	private void RefreshRightCorners()
	{
		if (this.Right.activeInHierarchy) {
			Vector2 offset = Vector2.zero;
			Vector3 posOffset = Vector3.zero;
			if (!this.Top.activeInHierarchy) {
				offset += new Vector2(OFFSET, 0);
				posOffset += new Vector3(0, OFFSET_POS, 0);
			}
			if (!this.Bottom.activeInHierarchy) {
				offset += new Vector2(OFFSET, 0);
				posOffset -= new Vector3(0, OFFSET_POS, 0);
			}
			Right.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(60, OFFSET) + offset;
			Right.transform.localPosition = new Vector3(31,0) + posOffset;
		}
	}
	
	private void RefreshLeftCorners()
	{
		if (this.Left.activeInHierarchy) {
			Vector2 offset = Vector2.zero;
			Vector3 posOffset = Vector3.zero;
			if (!this.Top.activeInHierarchy) {
				offset += new Vector2(OFFSET, 0);
				posOffset += new Vector3(0, OFFSET_POS, 0);
			}
			if (!this.Bottom.activeInHierarchy) {
				offset += new Vector2(OFFSET, 0);
				posOffset -= new Vector3(0, OFFSET_POS, 0);
			}
			Left.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(60, OFFSET) + offset;
			Left.transform.localPosition = new Vector3(-31,0) + posOffset;
		}
	}
}
