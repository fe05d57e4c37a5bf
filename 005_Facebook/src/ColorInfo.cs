/*
 * A serializable pairing of a Sprite with a KamisadoCore Color value.
 */
using System;
using UnityEngine;
using KamisadoCore.Model;

[Serializable]
public struct ColorInfo
{
    public Sprite Sprite;
    public KamisadoCore.Model.Color Color;
};
