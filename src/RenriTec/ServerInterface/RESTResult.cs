/*
 * Pairs a list of items, empty rather than null by default, with the RestSharp response status.
 */
using RestSharp;
using RestSharp.Authenticators;
using System.Collections.Generic;

namespace RenriTec.ServerInterface
{
    public class RESTResult<T>
    {
        public IList<T> Items { get; set; } = new List<T>();

        public ResponseStatus Status { get; set; }
    }
}
