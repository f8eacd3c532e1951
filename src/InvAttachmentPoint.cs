/*
 * Keeps at most one instance of a prefab parented under this transform; Attach swaps it only when
 * a different prefab is passed, and passing null just removes the current child.
 */
using UnityEngine;

/// <summary>
/// Item attachment point.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Create the attachment.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// The same prefab again returns the existing child untouched.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Object.Instantiate(mPrefab, t.position, t.rotation) as GameObject;

				Transform ct = mChild.transform;
				ct.parent = t;
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
