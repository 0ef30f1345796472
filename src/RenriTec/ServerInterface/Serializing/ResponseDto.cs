/*
 * Holds the message list that RESTStore joins with commas for 406 errors.
 */
using System.Collections.Generic;

namespace RenriTec.ServerInterface.Serializing
{
    public class ResponseDto
    {
        public IList<string> Messages { get; set; }
    }
}
