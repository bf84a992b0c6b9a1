/*
 * Static x/z-plane range tests used by the AI and auto-fight states, plus a random value helper.
 */
using System;
using UnityEngine;
namespace AssemblyCSharp
{
    public class AIHelp
    {
        public AIHelp()
        {
        }
        private static float MELEE_RANGE_X = 2;
        private static float MELEE_RANGE_Z = 1;
        public static float RandomF()
        {
            return UnityEngine.Random.value;
        }
        //是否需要追击
        public static bool IsNeedChase(Vector3 position, Vector3 target, Vector3 skillRange)
        {
            // skillRange packs x as the minimum x gap, y as the maximum x gap and z as the maximum
            // z gap. Chase is needed when the target is too close or too far. For example, with
            // (1,3,1), an x gap of 0.5 returns true.
            if(Math.Abs(position.x - target.x) < skillRange.x ||
                Math.Abs(position.x - target.x) > skillRange.y ||
                Math.Abs(position.z - target.z) > skillRange.z)
            {
                return true;
            }
            return false;
        }
        public static bool InMeleeAttackRange(Performer attacker, Performer target)
        {
            // Box test: in range when within 2 on x and 1 on z, with the edges included.
            if(Math.Abs(attacker.p_kEntityObject.p_kModelPlace.x - target.p_kEntityObject.p_kModelPlace.x) > MELEE_RANGE_X)
            {
                return false;
            }
            if(Math.Abs(attacker.p_kEntityObject.p_kModelPlace.z - target.p_kEntityObject.p_kModelPlace.z) > MELEE_RANGE_Z)
            {
                return false;
            }
            return true;
        }
    }
}
