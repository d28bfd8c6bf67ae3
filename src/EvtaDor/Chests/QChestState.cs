/*
 * States a reward chest can be in: active, inactive or ready.
 */
using System;using EvtaDor;
using Prot2D;

namespace EvtaDor.Chests
{
    public enum QChestState
    {
        Active,
        Inactive,
        Ready,
    }
}
