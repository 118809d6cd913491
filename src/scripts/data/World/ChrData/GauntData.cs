/*
 * Gaunt enemy data; it adds only typed accessors, which yield null through `as` on a type
 * mismatch.
 */
namespace alrato {
    using UnityEngine;
    public class GauntData : EnemyData {
        public GauntData(GauntInfo info) : base(info) {
        }

        public GauntInfo gauntInfo { get { return entityInfo as GauntInfo; } }
        public Gaunt gaunt { get { return entity as Gaunt; } }
    }
}
