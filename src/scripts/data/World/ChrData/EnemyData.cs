/*
 * Enemy layer of the AI character data; it adds typed info and entity accessors and keeps AIData
 * serialization unchanged.
 */
namespace alrato {
    using UnityEngine;
    public class EnemyData : AIData {
        public EnemyData(EnemyInfo info) : base(info) {
        }
		public override Value Serialize(){
			return base.Serialize();
		}
		public override bool Deserialize(Value  value){
			return base.Deserialize(value);
		}
        /// <summary>
        /// Both accessors use `as`, so they yield null when the info or entity is another type.
        /// </summary>
        public EnemyInfo enemyInfo { get { return entityInfo as EnemyInfo; } }
        public Enemy enemy { get { return entity as Enemy; } }
    }
}
