/*
 * Jackal jumper enemy data; it adds only typed info and entity accessors, which yield null through
 * `as` on a mismatch.
 */
namespace alrato {
    using UnityEngine;
    public class JackalJumperData : EnemyData {
        public JackalJumperData(JackalJumperInfo info) : base(info) {
        }
        public JackalJumperInfo jackalJumperInfo { get { return entityInfo as JackalJumperInfo; } }
        public JackalJumper jackalJumper { get { return entity as JackalJumper; } }
    }
}
