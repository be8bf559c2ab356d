/*
 * Kinds of JSON value: string, number, object, array, boolean and null, implicitly numbered 0–5.
 */
using System;
using UnityEngine;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}
