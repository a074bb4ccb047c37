/*
 * Treatment subclass that adds no members; it differs from Treatment only by type.
 */
using ELRENOR;
using UnityEngine;

public class TreatmentWithLuggage : Treatment
{

}
