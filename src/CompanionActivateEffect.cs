/*
 * Fires the activate trigger on its Animator and forwards two callbacks. Both delegates must be
 * assigned before their methods run, since invoking a null delegate throws.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CompanionActivateEffect : MonoBehaviour
{
    public Action showParticles { get; set; }

    public Action animationFinished { get; set; }

    public void PlayAnimation()
    {
        var animator = GetComponent<Animator>();
        animator.ResetTrigger("activate");
        animator.SetTrigger("activate");
    }

    public void ShowParticles()
    {
        showParticles();
    }

    public void AnimationFinished()
    {
        animationFinished();
    }
}
