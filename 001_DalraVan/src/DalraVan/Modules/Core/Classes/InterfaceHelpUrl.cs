/*
 * Requires implementers to expose a helpUrl string that can be read and set.
 */
using System;

namespace DalraVan.Modules.Core.Classes
{
    internal interface InterfaceHelpUrl
    {
        public String helpUrl { get; set; }
    }
}
