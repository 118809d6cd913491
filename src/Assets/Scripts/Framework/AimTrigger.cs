/*
 * An aim trigger that links itself to an Entity found on its own object, or else on its parent,
 * and passes each activation on to relatedTrigger.
 */
using UnityEngine;

namespace alrato
{
	[AddComponentMenu("CyroZo/Triggers/Aim")]
	public class AimTrigger:Trigger
	{
		protected override void Awake()
		{
			base.Awake();
			
			if(m_relatedObject == null)
				m_relatedObject = GetComponent<Entity>();
			
			if(m_relatedObject == null && m_pTransform.parent != null)
				m_relatedObject = m_pTransform.parent.gameObject.GetComponent<Entity>();
		}
		
		/// <summary>
		/// The base Activate always runs first. The result is the forwarded call's, or false when
		/// relatedTrigger is null.
		/// </summary>
		public override bool Activate(ActivationData data)
		{
			base.Activate(data);
			
			Trigger t = relatedTrigger;
			
			if(t != null)
				return t.Activate(data);
			
			return false;
		}
		
		public override int type{get{return alrato.Trigger.Aim;}}
		public override bool canUse{get{BaseObject obj = relatedObject as BaseObject; if(obj != null) return obj.canUse; else return false;}}
	}
}
