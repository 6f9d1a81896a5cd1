/*
 * Wraps a License together with a serial string for data binding, raising PropertyChanged whenever
 * a value is set. Apart from Serial and Lizenz, every property reads and writes straight through
 * to the wrapped License. Lizenz must therefore be assigned before any of them is used, or the
 * access dereferences null. Replacing Lizenz also announces LatestVersion and IsMandantenfaehig,
 * so views bound to those two refresh along with it.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace RenriNex.Licensing
{
    public class LicenseSerial : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlSerializer handles only public members, so the public properties decide the XML
        /// shape, not these attributes on private fields.
        /// </summary>
        [XmlElement]
        private string serial;
        [XmlElement]
        private License lizenz;

        public string Serial
        {
            get
            {
                return serial;
            }
            set
            {
                serial = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Serial"));
                }
            }
        }

        public License Lizenz
        {
            get
            {
                return lizenz;
            }
            set
            {
                lizenz = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Lizenz"));
                    PropertyChanged(this, new PropertyChangedEventArgs("LatestVersion"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMandantenfaehig"));
                }
            }
        }

        public string LatestVersion
        {
            get
            {
                return Lizenz.LatestVersion;
            }
            set
            {
                // Setting this does not touch the license's signatures, because LatestVersion is
                // in neither signed string.
                Lizenz.LatestVersion = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LatestVersion"));
                }
            }
        }

        public bool? IsMandantenfaehig
        {
            get
            {
                // Collapses the nullable flag to true or false: a null flag reads as false, so
                // this getter never returns null even though its type allows it.
                return Lizenz.IsMandantenfaehig == true;
            }
            set
            {
                Lizenz.IsMandantenfaehig = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMandantenfaehig"));
                }
            }
        }

        public int? Schuljahr
        {
            get
            {
                return Lizenz.Schuljahr;
            }
            set
            {
                // Schuljahr is part of both signed strings, so changing it here makes a previously
                // signed license fail IsSignaturValid until it is signed again.
                Lizenz.Schuljahr = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Schuljahr"));
                }
            }
        }

        public bool? IsSaarbruecken
        {
            get
            {
                return Lizenz.IsSaarbruecken;
            }
            set
            {
                Lizenz.IsSaarbruecken = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSaarbruecken"));
                }
            }
        }
    }
}
