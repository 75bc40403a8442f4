/*
 * Groups products by tier: one normal product, and lists for the better, best and gem tiers.
 */
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class GatcharProduct {
        public Product normalGatchars;
        public List<Product> betterGatchars;
        public List<Product> bestGatchars;
        public List<Product> gemGatchars;
    }
}
