/*
 * Piercer enemy data; it adds only typed accessors, which yield null through `as` on a type
 * mismatch.
 */
namespace alrato {
    using UnityEngine;
    public class PiercerData : EnemyData {
        public PiercerData(PiercerInfo info) : base(info) {
        }
        public PiercerInfo piercerInfo { get { return entityInfo as PiercerInfo; } }
        public Piercer piercer { get { return entity as Piercer; } }
    }
}
