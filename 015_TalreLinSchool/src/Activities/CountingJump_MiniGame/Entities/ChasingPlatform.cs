/*
 * Entity data for a chasing platform: a velocity and a visibility flag, with no behaviour of its
 * own.
 */
using TalreLin.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public class ChasingPlatform : EntityProperty
    {
        public Vector3 velocity;
        public bool visible;
    }
}
