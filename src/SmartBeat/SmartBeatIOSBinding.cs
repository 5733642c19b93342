/*
 * Declares an empty SmartBeatIOSBinding class in the SmartBeat namespace.
 */
using UnityEngine;
using HTTP;

namespace SmartBeat
{
    public class SmartBeatIOSBinding
    {
    }
}
