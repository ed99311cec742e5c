// Stand-in for the VoxelImporter explosion renderer, which is not rebuilt: nothing is drawn. An
// explosion is disabled until played; playing enables it and calls back after its life time; the
// reverse play calls back after its life time and disables it again. Own code.
using System;
using UnityEngine;

namespace VoxelImporter
{
    public class VoxelBaseExplosion : MonoBehaviour
    {
        Vector3 explosionCenter;
        float timeLeft;
        Action onDone;
        bool reverse;

        public VoxelBaseExplosion() { enabled = false; }

        public void SetExplosionCenter(Vector3 center) { explosionCenter = center; }

        public void ExplosionPlay(float lifeTime, Action done) { Play(lifeTime, done, false); }

        public void ExplosionReversePlay(float lifeTime, Action done) { Play(lifeTime, done, true); }

        protected void Play(float lifeTime, Action done, bool backwards)
        {
            enabled = true;
            timeLeft = lifeTime;
            onDone = done;
            reverse = backwards;
        }

        void Update()
        {
            if (onDone == null)
                return;
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
                return;
            Action done = onDone;
            onDone = null;
            if (reverse)
                enabled = false;
            done();
        }
    }

    public class VoxelSkinnedAnimationObjectExplosion : VoxelBaseExplosion
    {
        public void BakeExplosionPlay(float lifeTime, Action done) { Play(lifeTime, done, false); }
    }
}
