/*
 * Projects splatter decals on the floor around entities when effects quality is 3 or higher.
 * DecalManager is a singleton: the static Splat calls choose a MaterialSplatters set, which is a
 * per-building-floor set when the point lies in a floor area and the default set parented to the
 * manager otherwise, and pass the point to that set's MaterialSplatter for the material. Each
 * MaterialSplatter owns one instantiated decal prefab, a DecalsMesh and a cutter, and keeps its
 * projectors in insertion order so the oldest are dropped once a quality-based cap is passed.
 * Video setting changes and destroyed floor links build up and tear down these sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    [AddComponentMenu ( "Pinefield Games/Managers/Decal Manager" )]
    public sealed class DecalManager : Manager
    {
        /// <summary>
        /// One decal layer for a single material: an instantiated decal prefab plus the DecalsMesh
        /// that accumulates every projector added to it, with the projectors also kept in a list,
        /// oldest first, so they can be trimmed.
        /// </summary>
        private class MaterialSplatter
        {
            private Transform m_pParent = null;
            private GameObject m_pPrefab = null;
            private GameObject m_pObj = null;

            Edelweiss.DecalSystem.DecalsMesh m_pDecalsMesh = null;
            Edelweiss.DecalSystem.DecalsMeshCutter m_pDecalsMeshCutter = null;

            private DS_Decals m_pDecals = null;

            /// <summary>
            /// Captured once in the constructor from the decals transform and reused by every
            /// terrain splat, so the decals object is treated as fixed after creation.
            /// </summary>
            private Matrix4x4 m_pWorldToDecalsMatrix;

            /// <summary>
            /// Oldest projector sits at index 0; CheckValues trims from the front.
            /// </summary>
            private List<Edelweiss.DecalSystem.DecalProjector> m_pDecalsProjectors = new List<Edelweiss.DecalSystem.DecalProjector> ( 64 );

            private MaterialInfo m_pMaterial = null;

            /// <summary>
            /// Recomputed from effects quality by CheckValues before each trim; 64 is the value for
            /// quality 3.
            /// </summary>
            private int m_pMaxDecals = 64;

            /// <summary>
            /// Instantiates the prefab under parent and builds the mesh and cutter around its
            /// DS_Decals. If the prefab has no DS_Decals, the error is logged and the mesh, cutter
            /// and matrix stay unset.
            /// </summary>
            public MaterialSplatter ( MaterialType mtype, string resourcePath, Transform parent )
            {
                m_pMaterial = InfoManager.GetMaterialInfo ( mtype );

                m_pPrefab = InfoManager.GetPrefab ( resourcePath ).gameObject;
                m_pObj = Tools.Instantiate ( m_pPrefab, string.Empty );
                m_pObj.transform.parent = parent;

                m_pDecals = m_pObj.GetComponentInChildren<DS_Decals> ();

                if ( m_pDecals == null )
                {
                    Log.Error ( "Can't prepare MaterialSplatter '" + mtype + "'" );
                    return;
                }

                // Drops any mesh the prefab brought with it, so the renderers show only what
                // UpdateDecalsMeshes builds later.
                foreach ( Edelweiss.DecalSystem.DecalsMeshRenderer M_rend in m_pDecals.DecalsMeshRenderers )
                {
                    M_rend.MeshFilter.mesh = null;
                }

                m_pDecalsMesh = new Edelweiss.DecalSystem.DecalsMesh ( m_pDecals );
                m_pDecalsMeshCutter = new Edelweiss.DecalSystem.DecalsMeshCutter ();

                m_pWorldToDecalsMatrix = m_pDecals.CachedTransform.worldToLocalMatrix;
            }

            /// <summary>
            /// Forgets all projectors and empties the decals mesh but keeps the instantiated
            /// object, so the splatter stays usable afterwards.
            /// </summary>
            public void Clear ()
            {
                m_pDecalsProjectors.Clear ();

                if ( m_pDecalsMesh != null )
                {
                    m_pDecalsMesh.ClearAll ();
                }
            }

            /// <summary>
            /// Destroys the instantiated decal object and drops the mesh and cutter; the projector
            /// list is left as is, and OnDestroyLinks and ClearSystem both call Clear before this.
            /// </summary>
            public void Uninit ()
            {
                if ( m_pObj != null )
                {
                    Tools.Destroy ( m_pObj );
                    m_pObj = null;
                    m_pDecals = null;
                    m_pDecalsMesh = null;
                    m_pDecalsMeshCutter = null;
                }
            }

            /// <summary>
            /// Casts a ray straight down from pos on the floor layer mask, reaching as far as
            /// size.y; without a hit nothing is added. The decal gets a random yaw and a random uv
            /// rectangle, and its projector box is size itself.
            /// </summary>
            public void Splat ( Vector3 pos, Vector3 size )
            {
                float len = size.y;
                RaycastHit rh;
                if ( Physics.Raycast ( pos, Vector3.down, out rh, len, Consts.LM_FLOOR ) )
                {
                    Vector3 pp = pos;
                    // The projector looks straight down and is then turned by a random angle
                    // around the vertical, so repeated splats do not line up.
                    Quaternion pr = Edelweiss.DecalSystem.ProjectorRotationUtility.ProjectorRotation ( Vector3.down, Vector3.forward ) * Quaternion.Euler ( 0f, Random.Range ( 0f, 360f ), 0f );

                    TerrainCollider col = rh.collider as TerrainCollider;
                    if ( col != null )
                    {
                        Terrain terrain = TerrainManager.terrain;
                        if ( terrain != null )
                        {
                            // The same index is passed for both uv arguments of the projector and
                            // picks one of the prefab's splatter images.
                            int uidx = Random.Range ( 0, m_pDecals.uvRectangles.Length );

                            Edelweiss.DecalSystem.DecalProjector projector = new Edelweiss.DecalSystem.DecalProjector ( pp, pr, size, C_CULLING_ANGLE, C_MESH_OFFSET, uidx, uidx );
                            m_pDecalsProjectors.Add ( projector );
                            // The order matters: register the projector, add the surface geometry
                            // for it, cut that geometry to the projector's planes, shift the new
                            // vertices by the projector's mesh offset, and only then rebuild the
                            // renderer meshes.
                            m_pDecalsMesh.AddProjector ( projector );

                            // Terrain geometry is placed only by the terrain position, with no
                            // rotation or scale, so that position alone is composed with the
                            // world-to-decals matrix.
                            Matrix4x4 wtm = m_pWorldToDecalsMatrix * Matrix4x4.TRS ( terrain.transform.position, Quaternion.identity, Vector3.one );
                            m_pDecalsMesh.Add ( terrain, wtm );

                            m_pDecalsMeshCutter.CutDecalsPlanes ( m_pDecalsMesh );

                            m_pDecalsMesh.OffsetActiveProjectorVertices ();

                            m_pDecals.UpdateDecalsMeshes ( m_pDecalsMesh );
                        }
                    }
                    else
                    {
                        // For a non-terrain hit, a MeshCollider's mesh is preferred over a
                        // MeshFilter's, and the mesh must be CPU-readable or no decal is added.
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
                                int uidx = Random.Range ( 0, m_pDecals.uvRectangles.Length );

                                Edelweiss.DecalSystem.DecalProjector projector = new Edelweiss.DecalSystem.DecalProjector ( pp, pr, size, C_CULLING_ANGLE, C_MESH_OFFSET, uidx, uidx );
                                m_pDecalsProjectors.Add ( projector );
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

                    // Runs after every hit, even when no projector was added, so a lowered quality
                    // cap also takes effect here.
                    CheckValues ();
                }
            }

            /// <summary>
            /// Toggles the GameObjects of every decal renderer; the projectors and mesh data are
            /// kept.
            /// </summary>
            public void SetVisible ( bool v )
            {
                foreach ( Edelweiss.DecalSystem.DecalsMeshRenderer mr in m_pDecals.DecalsMeshRenderers )
                {
                    mr.gameObject.SetActive ( v );
                }
            }

            /// <summary>
            /// The cap is 64 plus 32 per quality step above 3: quality 3 gives 64, 4 gives 96 and 5
            /// gives 128. Over the cap, the surplus oldest projectors are cut from the front of the
            /// list and removed from the decals mesh; with 70 projectors at quality 3, the first 6
            /// go.
            /// </summary>
            public void CheckValues ()
            {
                m_pMaxDecals = 64 + ( ( int )alrato.Video.effectsQuality - 3 ) * 32;

                if ( m_pDecalsProjectors.Count > m_pMaxDecals )
                {
                    List<Edelweiss.DecalSystem.DecalProjector> pr = m_pDecalsProjectors.GetRange ( 0, m_pDecalsProjectors.Count - m_pMaxDecals );
                    m_pDecalsProjectors.RemoveRange ( 0, m_pDecalsProjectors.Count - m_pMaxDecals );
                    for ( int i = 0; i < pr.Count; ++i )
                    {
                        m_pDecalsMesh.RemoveProjector ( pr[ i ] );
                    }
                }
            }
        }

        /// <summary>
        /// The full set of splatters for one surface owner: one MaterialSplatter for Blood and one
        /// for AlienOrganic, both parented to the same transform. Each call below is passed on to
        /// both.
        /// </summary>
        private class MaterialSplatters
        {
            private Dictionary<MaterialType, MaterialSplatter> m_pMaterialSplatters = new Dictionary<MaterialType, MaterialSplatter> ();

            public MaterialSplatters ( Transform parent )
            {
                m_pMaterialSplatters[ MaterialType.Blood ] = new MaterialSplatter ( MaterialType.Blood, "decals/blood_splatter", parent );
                m_pMaterialSplatters[ MaterialType.AlienOrganic ] = new MaterialSplatter ( MaterialType.AlienOrganic, "decals/alien_organic_splatter", parent );
            }

            public void CheckMaxValues ()
            {
                foreach ( MaterialType mt in m_pMaterialSplatters.Keys )
                {
                    m_pMaterialSplatters[ mt ].CheckValues ();
                }
            }

            public void Uninit ()
            {
                foreach ( MaterialType mt in m_pMaterialSplatters.Keys )
                {
                    m_pMaterialSplatters[ mt ].Uninit ();
                }
            }

            public void Clear ()
            {
                foreach ( MaterialType mt in m_pMaterialSplatters.Keys )
                {
                    m_pMaterialSplatters[ mt ].Clear ();
                }
            }

            public void SetVisible ( bool v )
            {
                foreach ( MaterialType mt in m_pMaterialSplatters.Keys )
                {
                    m_pMaterialSplatters[ mt ].SetVisible ( v );
                }
            }

            /// <summary>
            /// Only Blood and AlienOrganic have entries; SplatInternal treats a null result as
            /// nothing to splat.
            /// </summary>
            public MaterialSplatter GetMaterialSplatter ( MaterialType materialType )
            {
                return m_pMaterialSplatters.TryGetValue ( materialType );
            }
        }

        private const float C_PROJECTOR_OFFSET = 2.5f;
        private const float C_MESH_OFFSET = 0.005f;
        private const float C_CULLING_ANGLE = 90f;

        /// <summary>
        /// Set in Awake by the first instance; any later instance destroys itself.
        /// </summary>
        private static DecalManager s_instance = null;

        public static DecalManager instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Serves points outside every building floor area. It is parented to this manager and is
        /// null after ClearSystem until PrepareSystem runs again.
        /// </summary>
        private MaterialSplatters m_pDefaultMaterialSplatter = null;
        /// <summary>
        /// One set per floor, created on that floor's first splat and parented to the floor; each
        /// key is linked to this manager so OnDestroyLinks can drop it.
        /// </summary>
        private Dictionary<BuildingFloor, MaterialSplatters> m_pBuildingMaterialSplatters = new Dictionary<BuildingFloor, MaterialSplatters> ();

        public override int type
        {
            get { return alrato.Manager.Decal; }
        }

        /// <summary>
        /// Builds the default splatters only at effects quality 3 or higher, then registers as the
        /// instance and links to VideoManager.instance.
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
                PrepareSystem ();
                CheckMaxValues ();
            }

            s_instance = this;

            Tools.CreateLink ( VideoManager.instance, this );
        }

        protected override void Start ()
        {
            base.Start ();
        }

        /// <summary>
        /// For video settings below quality 3, every splatter is destroyed; otherwise the default
        /// set is built if missing and trimmed to the new cap. Per-floor sets pick up the new cap
        /// on their next splat, because CheckValues runs there. Other settings types are ignored,
        /// and the result is true in every case.
        /// </summary>
        public override bool OnApplySettings ( SettingsType settingsType, Value settings )
        {
            if ( settingsType == SettingsType.Video )
            {
                if ( ( int )alrato.Video.effectsQuality < 3 )
                {
                    ClearSystem ();
                }
                else
                {
                    PrepareSystem ();
                    CheckMaxValues ();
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
            ClearSystem ();
        }

        /// <summary>
        /// Tears everything down, then builds the default set again.
        /// </summary>
        public override void Prepare ()
        {
            Reset ();

            PrepareSystem ();
        }

        /// <summary>
        /// Derives the splat box from the entity bounds, with oa the value Tools.MaxXZ gives for
        /// them. Example: oa 2 and height 1.8 give size (3, 2.7, 3), and pos is moved up to 1
        /// either way on X and Z and raised 0.25, so the downward ray of length 2.7 starts just
        /// above the entity.
        /// </summary>
        public static void Splat ( Entity entity, HitData hit )
        {
            if ( ( int )alrato.Video.effectsQuality < 3 )
            {
                return;
            }

            float oa = Tools.MaxXZ ( entity.bounds );
            Vector3 size = new Vector3 ( oa * 1.5f, entity.bounds.size.y * 1.5f, oa * 1.5f );
            Vector3 pos = new Vector3 ( entity.position.x + Random.Range ( -oa * 0.5f, oa * 0.5f ), entity.position.y + 0.25f, entity.position.z + Random.Range ( -oa * 0.5f, oa * 0.5f ) );
            Splat ( entity.materialType, pos, size );
        }

        /// <summary>
        /// Does nothing below quality 3; otherwise it calls through s_instance, which must already
        /// be set.
        /// </summary>
        public static void Splat ( MaterialType materialType, Vector3 pos, Vector3 size )
        {
            if ( ( int )alrato.Video.effectsQuality < 3 )
            {
                return;
            }

            s_instance.SplatInternal ( materialType, pos, size );
        }

        /// <summary>
        /// Only floors that have already received a splat have an entry; other floors are ignored.
        /// </summary>
        public void OnFloorVisibility ( BuildingFloor floor, bool v )
        {
            MaterialSplatters ms = m_pBuildingMaterialSplatters.TryGetValue ( floor );
            if ( ms != null )
            {
                ms.SetVisible ( v );
            }
        }

        /// <summary>
        /// For each destroyed link that is a floor with splatters, clears, destroys and forgets
        /// that floor's set. The inner loop breaks right after the removal, so the enumeration of
        /// keys stops before continuing over the changed dictionary.
        /// </summary>
        public override void OnDestroyLinks ( List<ILinkable> links )
        {
            base.OnDestroyLinks ( links );

            foreach ( ILinkable ln in links )
            {
                BuildingFloor floor = ln as BuildingFloor;

                foreach ( BuildingFloor f in m_pBuildingMaterialSplatters.Keys )
                {
                    if ( floor == f )
                    {
                        MaterialSplatters mss = m_pBuildingMaterialSplatters[ f ];
                        mss.Clear ();
                        mss.Uninit ();
                        m_pBuildingMaterialSplatters.Remove ( f );

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tests a tiny sphere at pos against the area layer. An overlap with a BuildingFloorArea
        /// sends the splat to that floor's set, which is created and linked on first use. Overlaps
        /// that contain no floor area produce no splat, and no overlap at all uses the default set.
        /// </summary>
        private void SplatInternal ( MaterialType materialType, Vector3 pos, Vector3 size )
        {
            MaterialSplatter ms = null;

            Collider[] colliders = Physics.OverlapSphere ( pos, 0.01f, Consts.LM_AREA );
            if ( colliders != null && colliders.Length > 0 )
            {
                BuildingFloorArea floorArea = null;

                MaterialSplatters sm = null;

                // The first collider that carries a BuildingFloorArea decides the floor.
                for ( int i = 0; i < colliders.Length; ++i )
                {
                    floorArea = colliders[ i ].GetComponent<BuildingFloorArea> ();
                    if ( floorArea != null )
                    {
                        sm = m_pBuildingMaterialSplatters.TryGetValue ( floorArea.floor );

                        break;
                    }
                }

                if ( floorArea != null && sm == null )
                {
                    sm = new MaterialSplatters ( floorArea.floor.transform );
                    m_pBuildingMaterialSplatters[ floorArea.floor ] = sm;

                    Tools.CreateLink ( this, floorArea.floor );
                }

                if ( sm != null )
                {
                    ms = sm.GetMaterialSplatter ( materialType );
                }
            }
            else
            {
                ms = m_pDefaultMaterialSplatter.GetMaterialSplatter ( materialType );
            }

            if ( ms != null )
            {
                ms.Splat ( pos, size );
            }
        }

        /// <summary>
        /// Trims the default set only.
        /// </summary>
        private void CheckMaxValues ()
        {
            if ( m_pDefaultMaterialSplatter != null )
            {
                m_pDefaultMaterialSplatter.CheckMaxValues ();
            }
        }

        private void Clear ()
        {
            if ( m_pDefaultMaterialSplatter != null )
            {
                m_pDefaultMaterialSplatter.Clear ();
            }

            foreach ( MaterialSplatters sm in m_pBuildingMaterialSplatters.Values )
            {
                sm.Clear ();
            }
        }

        /// <summary>
        /// Empties and destroys every splatter, releases the link to each floor and forgets all
        /// floors; PrepareSystem must run before the next splat can find a default set.
        /// </summary>
        private void ClearSystem ()
        {
            Clear ();

            if ( m_pDefaultMaterialSplatter != null )
            {
                m_pDefaultMaterialSplatter.Uninit ();
                m_pDefaultMaterialSplatter = null;
            }

            foreach ( BuildingFloor key in m_pBuildingMaterialSplatters.Keys )
            {
                MaterialSplatters mss = m_pBuildingMaterialSplatters[ key ];
                mss.Clear ();
                mss.Uninit ();
            }

            // The keys are copied before ReleaseLink is called, so the loop does not enumerate the
            // dictionary itself while the links are released.
            List<BuildingFloor> fls = new List<BuildingFloor> ( m_pBuildingMaterialSplatters.Keys );
            for ( int i = 0; i < fls.Count; ++i )
            {
                ReleaseLink ( fls[ i ] );
            }

            m_pBuildingMaterialSplatters.Clear ();
        }

        /// <summary>
        /// Does nothing while the default set exists. Per-floor sets are not built here;
        /// SplatInternal creates them on demand.
        /// </summary>
        private void PrepareSystem ()
        {
            if ( m_pDefaultMaterialSplatter != null )
            {
                return;
            }

            m_pDefaultMaterialSplatter = new MaterialSplatters ( transform );
        }
    }
}
