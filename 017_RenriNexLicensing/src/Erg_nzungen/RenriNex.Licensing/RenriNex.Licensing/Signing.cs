/*
 * Declares the license fields that LizenzHelper signs, verifies and copies; License implements
 * them, and LicenseSerial reaches several of them through License.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace RenriNex.Licensing
{
    public interface ILizenz
    {
        Guid? Guid { get; set; }

        string Lizenznehmer { get; set;}

        int? Schuljahr { get; set; }

        bool? IsDemo { get; set; }

        string Signatur { get; set; }

        string Signatur2 { get; set; }

        bool? IsMandantenfaehig { get; set; }

        bool? IsSaarbruecken { get; set; }

    }
}
