// Stand-in for the Ultimate Fracturing asset's FracturedObject and FracturedChunk: the chunks of a broken object and their
// state; detaching a chunk unparents it and gives it a falling, non-kinematic Rigidbody.
using System.Collections.Generic;
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
	public List<FracturedChunk> ListFracturedChunks = new List<FracturedChunk>();
	public bool SupportChunksAreIndestructible = true;

	// The chunks below this object when none were listed.
	private void Awake()
	{
		ListFracturedChunks.RemoveAll(c => c == null);
		if (ListFracturedChunks.Count == 0) ListFracturedChunks.AddRange(GetComponentsInChildren<FracturedChunk>(true));
		foreach (FracturedChunk c in ListFracturedChunks)
		{
			if (c.FracturedObjectSource == null) c.FracturedObjectSource = this;
		}
	}
}

public class FracturedChunk : MonoBehaviour
{
	public FracturedObject FracturedObjectSource;
	public bool IsSupportChunk;
	public bool IsDetachedChunk;
	public float Volume = 1f;
	public List<FracturedChunk> ListAdjacentChunks = new List<FracturedChunk>();

	// Support chunks stay when their object says they are indestructible.
	public bool IsDestructibleChunk()
	{
		return !(IsSupportChunk && FracturedObjectSource != null && FracturedObjectSource.SupportChunksAreIndestructible);
	}

	public void DetachFromObject() { DetachFromObject(true); }

	public void DetachFromObject(bool bCheckStructureIntegrity)
	{
		if (IsDetachedChunk) return;
		IsDetachedChunk = true;
		foreach (FracturedChunk other in ListAdjacentChunks)
		{
			if (other != null) other.ListAdjacentChunks.Remove(this);
		}
		ListAdjacentChunks.Clear();
		transform.parent = null;
		Collider c = GetComponent<Collider>();
		if (c != null) c.enabled = true;
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb == null) rb = gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = false;
		rb.useGravity = true;
		rb.WakeUp();
	}
}
