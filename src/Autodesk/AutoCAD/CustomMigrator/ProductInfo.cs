/*
 * Describes one product release for migration: its identifiers, version, registry root and an
 * EnvVar set. PostProcessDataFile must run after dataFile is assigned. It copies the file's
 * identifiers into the fields, points each RegEntry back at this object and loads the file's
 * variables. The version checks combine the product kind with m_dVersion, which nothing in this
 * class assigns.
 */
using System;
using Autodesk.AutoCAD.AcZipInterface;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public class ProductInfo
    {
        public ProductInfo()
        {
            _envVars = new EnvVar();
        }

        #region Members

        private EnvVar _envVars;
        public enum MigrationType { Registry, Machine};

        public MigrationType m_migrationType;
        public EnvVar EnvVars
        {
            get
            {
                return _envVars;
            }
        }
        /// <summary>
        /// True only for the id ACAD, compared case-insensitively; false while the id is null.
        /// </summary>
        public bool isAcad
        {
            get
            {
                if (m_productId == null)
                {
                    return false;
                }
                if (string.Compare(m_productId, "ACAD", true,
                    System.Globalization.CultureInfo.InvariantCulture)
                    == 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Both the ACLT and ACADLT spellings count as LT.
        /// </summary>
        public bool isLT
        {
            get
            {
                if (m_productId == null)
                {
                    return false;
                }
                if ((string.Compare(m_productId, "ACLT", true,
                    System.Globalization.CultureInfo.InvariantCulture) == 0
                    || string.Compare(m_productId, "ACADLT", true,
                    System.Globalization.CultureInfo.InvariantCulture) == 0))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive id match that also treats ACLT and ACADLT as the same product; false if
        /// either id is null.
        /// </summary>
        public bool idEquals(string prodId)
        {
            if (m_productId == null || prodId == null)
            {
                return false;
            }

            if (m_productId.ToUpper() == "ACLT" &&
                prodId.ToUpper() == "ACADLT")
            {
                return true;
            }
            else if (m_productId.ToUpper() == "ACADLT" &&
                prodId.ToUpper() == "ACLT")
            {
                return true;
            }

            return (string.Compare(m_productId, prodId, true,
                System.Globalization.CultureInfo.InvariantCulture) == 0);
        }

        public DataFile dataFile;
        public ZipInterface zipInt;
        public string m_zipExtractDir;
        public string m_zipFileName;

        public string m_product;
        public string m_productName;
        public string m_version;
        public double m_dVersion;
        public string m_productId;
        public string m_productTag;
        public string m_languageTag;
        public string m_displayName;
        public string m_regRootKey;
        #endregion

        #region Methods
        public override string ToString()
        {
            return m_displayName;
        }
        /// <summary>
        /// Throws if dataFile is null. m_version is copied, but m_dVersion is not. Variables are
        /// added with overwrite, so each replaces any value already held under the same name, and a
        /// value can expand only variables added before it.
        /// </summary>
        public void PostProcessDataFile()
        {
            m_productId = dataFile.ProductID;
            m_productName = dataFile.ProductName;
            m_version = dataFile.Version;
            m_regRootKey = dataFile.RegRootKey;
            m_productTag = dataFile.ProductTag;

            foreach (RegEntry re in dataFile.RegNodes)
            {
                re._prodInfo = this;
            }
            foreach (string sKey in dataFile.EnvVars.Keys)
            {
                EnvVars.Add(sKey, dataFile.EnvVars[sKey], true);
            }
        }
        /// <summary>
        /// Returns the first RegEntry whose NodeName equals regNode exactly, case included, or
        /// null.
        /// </summary>
        public RegEntry GetRegEntryFromFile(string regNode)
        {
            foreach (RegEntry re in dataFile.RegNodes)
            {
                if (re.NodeName == regNode)
                {
                    return re;
                }
            }
            return null;
        }

        /// <summary>
        /// Each IsBefore check is false for products that are neither ACAD nor LT, and uses
        /// separate ACAD and LT thresholds. Example: ACAD at 17.1 is before Raptor (17.2) but not
        /// before Spago (17.1).
        /// </summary>
        public bool IsBeforeRaptor()
        {
            if ((isAcad && m_dVersion < 17.2) || (isLT && m_dVersion < 14))
            {
                return true;
            }
            return false;
        }

        public bool IsBeforeSpago()
        {
            if ((isAcad && m_dVersion < 17.1) || (isLT && m_dVersion < 13))
            {
                return true;
            }
            return false;
        }

        public bool IsBeforePostRio()
        {
            if ((isAcad && m_dVersion < 17) || (isLT && m_dVersion < 12))
            {
                return true;
            }
            return false;
        }

        public bool IsBeforeRio()
        {
            if ((isAcad && m_dVersion < 16.2) || (isLT && m_dVersion < 11))
            {
                return true;
            }
            return false;
        }

        public bool IsBeforeRedDeer()
        {
            if ((isAcad && m_dVersion < 16.0) || (isLT && m_dVersion < 9))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
