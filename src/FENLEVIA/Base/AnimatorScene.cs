/*
 * Scene whose show step plays an "In" clip on its Animator and waits for it to finish before the
 * scene counts as shown. The clip names are cached in PreInit, so PreInit must run before
 * ShowWill.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace FENLEVIA.Base
{
    /// <summary>
    /// A scene which only contains animation clips.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorScene : SceneBase
    {
        /// <summary>
        /// Animator component has to controll unit.
        /// </summary>
        Animator _animator;

        readonly List<string> _clipNames=new List<string>();

        const string AnimationIn = "In";
        const string AnimationOut = "Out";

        public override void PreInit()
        {
            base.PreInit();
            _animator = GetComponent<Animator>();

            // Only the names are kept, so ShowWill can test for a clip without scanning the
            // controller again.
            foreach (var c in _animator.runtimeAnimatorController.animationClips)
            {
                _clipNames.Add(c.name);
            }
        }

        public override IEnumerator ShowWill()
        {
            // With no "In" clip the coroutine yields nothing, and base.ShowWill is not run at all.
            if (_clipNames.Contains(AnimationIn))
            {
                _animator.enabled = true;
                // Layer -1 with normalized time 0 restarts the clip from its beginning.
                _animator.Play(AnimationIn, -1, 0);

                yield return null;
                yield return null;

                yield return base.ShowWill();

                // The length is read after the base show step, from the state layer 0 is in at
                // that moment.
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
                yield return null;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so a back-key press on this scene does nothing and the
        /// base version is not called.
        /// </summary>
        public override void OnPressedBackKey()
        {
           
        }
    }
}
