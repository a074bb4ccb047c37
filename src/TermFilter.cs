/*
 * Attribute that stores one filter string, readable through the public Filter field.
 */
using System;

public class TermFilter : Attribute
{

    public readonly string Filter;

    public TermFilter(string filter)
    {
        Filter = filter;
    }

}
