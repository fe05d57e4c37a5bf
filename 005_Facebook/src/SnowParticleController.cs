/*
 * Switches the first child of the object tagged ParticleSystenTag on when enabled and off when
 * disabled. The disable path returns early while the application is quitting or when no tagged
 * object exists.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

// ReSharper disable InconsistentNaming

public class SnowParticleController : MonoBehaviour
{
    /// <summary>
    /// Set by OnApplicationQuit, so the OnDisable that follows during shutdown returns before any
    /// lookup.
    /// </summary>
    private bool _applicationIsQuitting;
    public String ParticleSystenTag = "UIParticles";

    public void OnEnable()
    {
        GameObject particleGameObject = GameObject.FindGameObjectWithTag(ParticleSystenTag);
        particleGameObject.transform.GetChild(0).gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        if (_applicationIsQuitting)
        {
            return;
        }
        var particleGameObject = GameObject.FindGameObjectWithTag(ParticleSystenTag);
        if (particleGameObject == null)
        {
            return;
        }
        particleGameObject.transform.GetChild(0).gameObject.SetActive(false);
    }

    void OnApplicationQuit()
    {
        _applicationIsQuitting = true;
    }
}
