/*
 * Serializable settings record holding a minimum level, a spawn-size fraction limited to 0–1 in
 * the Inspector, and a waves-per-level count.
 */
using System;
using UnityEngine;

[Serializable]
public class MiniWaveInfo
{
    public int minLevel;
    [Range(0, 1)] public float spawnSizeFraction = 1.0f;
    public int wavesPerLevel = 1;
}
