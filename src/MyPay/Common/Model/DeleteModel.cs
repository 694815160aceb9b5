/*
 * Plain data holder that pairs an application type and an integer id with a byte-array version.
 */
using System;

namespace MyPay.Common.Model
{
    public class DeleteModel
    {
        public string ApplicationType { get; set; }
        public int Id { get; set; }
        public byte[] Version { get; set; }
    }
}
