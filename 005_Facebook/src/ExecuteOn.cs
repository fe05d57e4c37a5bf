/*
 * Flags naming Unity lifecycle callbacks, one bit each, so several combine with bitwise OR.
 */
using System;

[Flags]
public enum ExecuteOn
{
    Awake      = 1 << 0,
    Start      = 1 << 1,
    Enable     = 1 << 2,
    Disable    = 1 << 3,
    Update     = 1 << 4,
    Destroy    = 1 << 5,
    OnApplicationFocus = 1 << 6,
    LateUpdate = 1 <<7
};
