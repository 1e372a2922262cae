/*
 * Plain holder for a product's name, UUID and version, all nullable strings.
 */
using System;

namespace OBRAZO
{
    namespace Config
    {
        public class ProductInformation
        {
            public string? Name { get; set; }

            public string? Uuid { get; set; }
            public string? Version { get; set; }
        }
    }
}
