/*
 * Two plain data holders: term texts for use and for personal data, and an in-app purchase record
 * of signed data, signature and product number.
 */
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

namespace Zenrilin.Model
{
    public class TermAndCondition
    {
        public string useTermContent;
        public string personTermContent;
    }

    public class IAPInfo
    {
        public string signedData;
        public string signature;
        public int productNum;
    }
}
