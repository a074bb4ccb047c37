/*
 * Contract for objects that run a check against shared settings passed in.
 */
using UnityEngine;

public interface ILDSanityCheck
{
    void LDSanityCheck( LDSharedSettings settings );
}
