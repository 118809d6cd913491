// Stand-in for the Ultimate Fracturing asset's FracturedObject and FracturedChunk: the chunks of a broken object and their
// state; detaching a chunk unparents it and gives it a falling, non-kinematic Rigidbody.
using System.Collections.Generic;
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
	public GameObject SourceObject;
	public List<FracturedChunk> ListFracturedChunks = new List<FracturedChunk>();
	public bool SupportChunksAreIndestructible = true;
	public float EventDetachMinMass = 1f;
	public float EventDetachMinVelocity = 1f;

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

	// Detaches every destructible chunk and pushes it away from the point.
	public void Explode(Vector3 position, float force)
	{
		foreach (FracturedChunk c in ListFracturedChunks.ToArray())
		{
			if (c == null || !c.IsDestructibleChunk()) continue;
			c.DetachFromObject(false);
			Rigidbody rb = c.GetComponent<Rigidbody>();
			if (rb != null) rb.AddExplosionForce(force, position, 0f, 0f, ForceMode.Impulse);
		}
	}

	public void CollapseChunks()
	{
		foreach (FracturedChunk c in ListFracturedChunks.ToArray())
		{
			if (c != null && c.IsDestructibleChunk()) c.DetachFromObject(false);
		}
	}

	public void DeleteChunks()
	{
		foreach (FracturedChunk c in ListFracturedChunks)
		{
			if (c != null) Destroy(c.gameObject);
		}
		ListFracturedChunks.Clear();
	}
}

public class FracturedChunk : MonoBehaviour
{
	public FracturedObject FracturedObjectSource;
	public bool IsSupportChunk;
	public bool IsNonSupportedChunk;
	public bool IsDetachedChunk;
	public bool DontDeleteAfterBreak;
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
