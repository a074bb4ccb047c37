/*
 * Singleton asset holding four lists of customer parameters, one for each kind of special find:
 * artifact, currency, optional and mouse. Each list starts empty rather than null.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class SpecialDigfindCustomerHolder : MiveRix.ScriptableSingleton<SpecialDigfindCustomerHolder> {
    public List<CustomerParameters> SpecialArtifactFindCustomers = new List<CustomerParameters>();
    public List<CustomerParameters> SpecialCurrencyFindCustomers = new List<CustomerParameters>();
    public List<CustomerParameters> SpecialOptionalFindCustomers = new List<CustomerParameters>();
    public List<CustomerParameters> SpecialMouseFindCustomers = new List<CustomerParameters>();
}
