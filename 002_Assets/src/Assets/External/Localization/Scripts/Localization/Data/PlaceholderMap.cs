/*
 * Maps each PlaceholderId to a function that is called to produce that placeholder's value.
 */
using System;
using System.Collections.Generic;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    public class PlaceholderMap : Dictionary<PlaceholderId, Func<object>>
    {
    }
}
