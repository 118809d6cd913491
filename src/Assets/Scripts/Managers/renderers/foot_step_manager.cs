/*
 * Plays footstep sounds and stamps footprint decals under a character's legs. The static FootStep
 * call reaches the singleton, which casts one downward ray near the actor and uses the hit
 * collider both to choose the footstep sound material and to choose the surface for the print. All
 * footprints share one DecalsMesh built from the foot_prints prefab and parented to this manager.
 * Projectors are kept oldest first and trimmed against a cap that depends on effects quality, and
 * video setting changes build or destroy the whole footprint set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    [AddComponentMenu ( "Pinefield Games/Managers/Foot Step Manager" )]
    public sealed class FootStepManager : Manager
    {
        /// <summary>
        /// Height above the actor position where the floor ray starts, and height above the foot
        /// where the footprint projector sits.
        /// </summary>
        private const float C_PROJECTOR_OFFSET = 0.25f;
        private const float C_MESH_OFFSET = 0.01f;
        private const float C_CULLING_ANGLE = 90f;

        private GameObject m_pFootPrintPrefab = null;
        private GameObject m_pDecalsObj = null;

        Edelweiss.DecalSystem.DecalsMesh m_pDecalsMesh = null;
        Edelweiss.DecalSystem.DecalsMeshCutter m_pDecalsMeshCutter = null;

        private DS_Decals m_pDecals = null;

        private Matrix4x4 m_pWorldToDecalsMatrix;

        /// <summary>
        /// Oldest footprint comes first; CheckMaxFootPrints trims from the front.
        /// </summary>
        private List<Edelweiss.DecalSystem.DecalProjector> m_pDecalProjectors = new List<Edelweiss.DecalSystem.DecalProjector> ( 256 );

        /// <summary>
        /// 512, the cap for quality 3; CheckMaxFootPrints recomputes it.
        /// </summary>
        private int m_pMaxFootPrints = 256 + 256;

        private static FootStepManager s_instance = null;

        public static FootStepManager instance
        {
            get { return s_instance; }
        }

        public override int type
        {
            get { return alrato.Manager.FootStep; }
        }

        /// <summary>
        /// Builds the footprint decals only at effects quality 3 or higher, then registers as the
        /// instance and links to VideoManager.instance; any later instance destroys itself.
        /// </summary>
        protected override void Awake ()
        {
            if ( s_instance != null )
            {
                UnityEngine.Object.Destroy ( this );
                return;
            }

            base.Awake ();

            if ( ( int )alrato.Video.effectsQuality >= 3 )
            {
                PrepareFootPrintsSystem ();
                CheckMaxFootPrints ();
            }

            s_instance = this;

            Tools.CreateLink ( VideoManager.instance, this );
        }

        protected override void Start ()
        {
            base.Start ();
        }

        /// <summary>
        /// For video settings below quality 3, the footprint decals are destroyed; otherwise the
        /// set is built if missing and trimmed to the new cap. The result is true in every case.
        /// </summary>
        public override bool OnApplySettings ( SettingsType settingsType, Value settings )
        {
            if ( settingsType == SettingsType.Video )
            {
                if ( ( int )alrato.Video.effectsQuality < 3 )
                {
                    ClearFootPrintsSystem ();
                }
                else
                {
                    PrepareFootPrintsSystem ();
                    CheckMaxFootPrints ();
                }
            }

            return true;
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();

            Reset ();
        }

        public override void Reset ()
        {
            ClearFootPrintsSystem ();
        }

        public override void Prepare ()
        {
            Reset ();

            PrepareFootPrintsSystem ();
        }

        /// <summary>
        /// Does nothing until an instance has registered in Awake.
        /// </summary>
        public static void FootStep ( Chr actor, int leg, bool footPrint, bool sound )
        {
            if ( s_instance == null )
            {
                return;
            }

            s_instance.FootStepInternal ( actor, leg, footPrint, sound );
        }

        /// <summary>
        /// The cap is 512 plus 512 per quality step above 3: 3 gives 512, 4 gives 1024 and 5 gives
        /// 1536. With 600 prints at quality 3, the oldest 88 are removed from the list and from the
        /// decals mesh.
        /// </summary>
        private void CheckMaxFootPrints ()
        {
            m_pMaxFootPrints = 512 + ( ( int )alrato.Video.effectsQuality - 3 ) * 512;

            if ( m_pDecalProjectors.Count > m_pMaxFootPrints )
            {
                List<Edelweiss.DecalSystem.DecalProjector> pr = m_pDecalProjectors.GetRange ( 0, m_pDecalProjectors.Count - m_pMaxFootPrints );
                m_pDecalProjectors.RemoveRange ( 0, m_pDecalProjectors.Count - m_pMaxFootPrints );
                for ( int i = 0; i < pr.Count; ++i )
                {
                    m_pDecalsMesh.RemoveProjector ( pr[ i ] );
                }
            }
        }

        /// <summary>
        /// Stays silent on BlackHole material and when the material has no clip for the movement
        /// type. The volume is the material's footstep factor multiplied by its factor for that
        /// movement type.
        /// </summary>
        public static void PlaySound ( AudioSource audio, MaterialInfo minfo, MovementType movementType )
        {
            if ( minfo.type == MaterialType.BlackHole )
            {
                return;
            }

            AudioClip clip = minfo.GetRandomClip ( movementType );
            if ( clip == null )
            {
                return;
            }

            AudioManager.PlayFootStep ( audio, clip, minfo.footStepsVolumeFactor * minfo.GetMovementVolumeFactor ( movementType ), minfo.audibleDistance );
        }

        /// <summary>
        /// Returns early when the actor has no legs, when leg is past the end of the list, or when
        /// neither a print nor a sound is requested. The floor ray runs from 0.25 above the actor
        /// position down 1 unit, and nothing happens without a hit.
        /// </summary>
        private void FootStepInternal ( Chr actor, int leg, bool footPrint, bool sound )
        {
            List<Transform> legs = actor.legs;
            if ( ( legs.Count == 0 ) || ( leg >= legs.Count ) || ( !footPrint && !sound ) )
            {
                return;
            }

            Transform footStepTransform = legs[ leg ];

            Vector3 pp = footStepTransform.position;

            RaycastHit rh;
            if ( Physics.Raycast ( actor.position + Vector3.up * C_PROJECTOR_OFFSET, Vector3.down, out rh, 1, Consts.LM_FLOOR ) )
            {
                int layer = rh.transform.gameObject.layer;

                // Sound is played only within 10 units of the AudioManager position, and the
                // material is looked up at the foot position.
                if ( sound && Vector3.Distance ( AudioManager.instance.position, actor.position ) <= 10 )
                {
                    MaterialInfo minfo = Tools.GetMaterial ( rh.collider, pp );
                    if ( minfo.type != MaterialType.BlackHole )
                    {
                        PlaySound ( actor.footStepAudioSource, minfo, actor.movementType );
                    }
                }

                // A print is made only outside buildings, on a collider in the terrain layer, at
                // quality 3 or higher, with the decals prepared, and where
                // TerrainManager.CanFootPrint allows the foot position.
                if ( !actor.isInBuilding && footPrint && layer == Consts.L_TERRAIN && ( int )alrato.Video.effectsQuality >= 3 && m_pDecals != null && TerrainManager.CanFootPrint ( pp ) )
                {
                    // The leg's forward is flattened to horizontal, so the print follows the
                    // walking direction whatever the foot's pitch.
                    Vector3 pf = footStepTransform.forward;
                    pf.y = 0;
                    pf.Normalize ();

                    // Subtracting a downward vector raises the projector 0.25 above the foot.
                    Vector3 pp2 = pp - C_PROJECTOR_OFFSET * Vector3.down;
                    Quaternion pr = Edelweiss.DecalSystem.ProjectorRotationUtility.ProjectorRotation ( Vector3.down, Vector3.up );
                    pr *= Quaternion.LookRotation ( pf, Vector3.up );

                    // The leg index picks the uv rectangle when the prefab has one for that leg.
                    // For example, leg 1 with two rectangles uses 1, and leg 2 with two rectangles
                    // falls back to 0.
                    int uidx = 0;
                    if ( m_pDecals.uvRectangles != null && m_pDecals.uvRectangles.Length > 0 && leg >= 0 && leg < m_pDecals.uvRectangles.Length )
                    {
                        uidx = leg;
                    }

                    TerrainCollider tc = rh.collider as TerrainCollider;
                    if ( tc != null )
                    {
                        Terrain terrain = TerrainManager.terrain;
                        if ( terrain != null )
                        {
                            // The projector box is actor.footPrintSize. The steps follow the fixed
                            // order: add the projector, add the terrain, cut, offset, rebuild.
                            Edelweiss.DecalSystem.DecalProjector projector = new Edelweiss.DecalSystem.DecalProjector ( pp2, pr, actor.footPrintSize, C_CULLING_ANGLE, C_MESH_OFFSET, uidx, uidx );
                            m_pDecalProjectors.Add ( projector );
                            m_pDecalsMesh.AddProjector ( projector );

                            Matrix4x4 wtm = m_pWorldToDecalsMatrix * Matrix4x4.TRS ( terrain.transform.position, Quaternion.identity, Vector3.one );
                            m_pDecalsMesh.Add ( terrain, wtm );

                            m_pDecalsMeshCutter.CutDecalsPlanes ( m_pDecalsMesh );

                            m_pDecalsMesh.OffsetActiveProjectorVertices ();

                            m_pDecals.UpdateDecalsMeshes ( m_pDecalsMesh );
                        }
                    }
                    else
                    {
                        // Reached only for terrain-layer colliders that are not a TerrainCollider;
                        // a readable mesh is still required.
                        MeshCollider mcol = rh.collider.GetComponent<MeshCollider> ();
                        MeshFilter mfil = rh.collider.GetComponent<MeshFilter> ();
                        if ( mcol != null || mfil != null )
                        {
                            Mesh mesh = null;
                            if ( mcol != null )
                            {
                                mesh = mcol.sharedMesh;
                            }
                            else if ( mfil != null )
                            {
                                mesh = mfil.sharedMesh;
                            }

                            if ( mesh != null && mesh.isReadable )
                            {
                                Edelweiss.DecalSystem.DecalProjector projector = new Edelweiss.DecalSystem.DecalProjector ( pp2, pr, actor.footPrintSize, C_CULLING_ANGLE, C_MESH_OFFSET, uidx, uidx );
                                m_pDecalProjectors.Add ( projector );
                                m_pDecalsMesh.AddProjector ( projector );

                                Matrix4x4 wtmToLocal = rh.collider.transform.worldToLocalMatrix;
                                Matrix4x4 wtmToWorld = rh.collider.transform.localToWorldMatrix;
                                m_pDecalsMesh.Add ( mesh, wtmToLocal, wtmToWorld );

                                m_pDecalsMeshCutter.CutDecalsPlanes ( m_pDecalsMesh );

                                m_pDecalsMesh.OffsetActiveProjectorVertices ();

                                m_pDecals.UpdateDecalsMeshes ( m_pDecalsMesh );
                            }
                        }
                    }

                    // Runs even when the hit surface could not take a print.
                    CheckMaxFootPrints ();
                }
            }
        }

        /// <summary>
        /// Removes every projector from the decals mesh, destroys the instantiated prefab and drops
        /// all references, so that PrepareFootPrintsSystem rebuilds everything from scratch.
        /// </summary>
        private void ClearFootPrints ()
        {
            List<Edelweiss.DecalSystem.DecalProjector> pr = m_pDecalProjectors.GetRange ( 0, m_pDecalProjectors.Count );
            m_pDecalProjectors.RemoveRange ( 0, m_pDecalProjectors.Count );
            for ( int i = 0; i < pr.Count; ++i )
            {
                m_pDecalsMesh.RemoveProjector ( pr[ i ] );
            }

            if ( m_pDecals != null )
            {
                Tools.Destroy ( m_pDecalsObj );
                m_pDecals = null;
                m_pDecalsObj = null;
            }

            m_pFootPrintPrefab = null;
            m_pDecalsMesh = null;
            m_pDecalsMeshCutter = null;
        }

        /// <summary>
        /// Does nothing while decals exist. Instantiates the foot_prints prefab under this manager;
        /// without a DS_Decals it logs and leaves m_pDecals null, which keeps footprints off.
        /// </summary>
        private void PrepareFootPrintsSystem ()
        {
            if ( m_pDecals != null )
            {
                return;
            }

            m_pFootPrintPrefab = InfoManager.GetPrefab ( "decals/foot_prints" ).gameObject;
            m_pDecalsObj = Tools.Instantiate ( m_pFootPrintPrefab, string.Empty );
            m_pDecalsObj.transform.parent = transform;

            m_pDecals = m_pDecalsObj.GetComponentInChildren<DS_Decals> ();

            if ( m_pDecals == null )
            {
                Log.Error ( "Can't prepare foot step prefab!" );
                return;
            }

            foreach ( Edelweiss.DecalSystem.DecalsMeshRenderer M_rend in m_pDecals.DecalsMeshRenderers )
            {
                M_rend.MeshFilter.mesh = null;
            }

            m_pDecalsMesh = new Edelweiss.DecalSystem.DecalsMesh ( m_pDecals );
            m_pDecalsMeshCutter = new Edelweiss.DecalSystem.DecalsMeshCutter ();

            m_pWorldToDecalsMatrix = m_pDecals.CachedTransform.worldToLocalMatrix;
        }

        private void ClearFootPrintsSystem ()
        {
            ClearFootPrints ();
        }
    }
}
