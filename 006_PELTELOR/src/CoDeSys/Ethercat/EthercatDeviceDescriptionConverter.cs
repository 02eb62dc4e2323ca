/*
 * Helpers for a device description converter that obtain a builder from the component manager and
 * add local file references for device images and icons to it. CreateDeviceIconFile writes an icon
 * into the temp directory and returns the path, which BuildDeviceIcon can then register when the
 * file exists. Separate helpers compute a hex SHA-1 digest of a file and a short numeric product
 * ID from a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using _3S.CoDeSys.DeviceObject;
using System.Xml.XPath;
using System.Security.Cryptography;
namespace PELTELOR.ElreVia.Ethercat {
  using _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder;
  using _3S.CoDeSys.Core.Objects;
  using _3S.CoDeSys.Core.Components;
  using DeviceDescriptionBuilder = _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Reflection;
  ///
  /// Converter for generating DeviceDescriptions out of a project object
  ///
  public partial class EthercatDeviceDescriptionConverter : IDeviceDescriptionConverter {

    ///
    /// Create a DeviceDescriptionBuilder for buildup a device description
    ///

    DeviceDescriptionBuilder.IBuilder3 CreateBuilder()
    {
      // The `as` cast gives null if the created component does not implement IBuilder3.
      return ComponentManager.Singleton.CreateInstance(GUID_DEVICEDESCRIPTIONBUILDER) as DeviceDescriptionBuilder.IBuilder3;
    }

    ///
    /// Build the DeviceImage data
    ///

    DeviceDescriptionBuilder.IBuilderFileRef BuildDeviceImage(DeviceDescriptionBuilder.IBuilder builder, ETCDevice dev)
    {
      string stImage = "test";
      DeviceDescriptionBuilder.IBuilderFileRef iref = null;
      // A file reference is added only when the path names an existing file, resolved against the
      // current directory if relative; otherwise null is returned.
      if ( stImage != null && System.IO.File.Exists(stImage) ) 
         iref = builder.AddFileRef("", "local", EthercatDeviceDescriptionConverter.FILEID_DEVICEIMAGE, stImage);
      return iref;
    }

    private string SHA1StringHash(string strString)
    {
      SHA1CryptoServiceProvider SHA1Hasher = new SHA1CryptoServiceProvider();
      string hashSHA1 = string.Empty;
      string hashPart = string.Empty;  // temporary hash part

      // The argument is a file path, not text: the digest covers the file's bytes.
      System.IO.FileStream fs = new System.IO.FileStream(strString, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 8192);
      SHA1Hasher.ComputeHash(fs);
      fs.Close();

      // Convert each byte to a string
      foreach (byte b in SHA1Hasher.Hash)
      {
        // Base 16 yields lowercase digits, so the result is 40 lowercase hex characters.
        hashPart = Convert.ToString(b, 16);
        //Add a leading zero
        if (hashPart.Length == 1)
          hashPart = "0" + hashPart;
        hashSHA1 += hashPart;
      }
      return hashSHA1;
    }

    public static string genProductID(string input)
    {
      StringBuilder b = new StringBuilder(string.Empty);
      if (input != null)
      {
        for (int i = 0; i < input.Length; i++)
        {
          // Each character becomes the decimal value of its ASCII byte, e.g. "AB" gives "6566".
          b.AppendFormat("{0}", Encoding.ASCII.GetBytes(input.Substring(i,1))[0]);
        }
      }
      if (b.Length > 5)
        b.Remove(1, b.Length - 5);
      return b.ToString();
    }

    private string CreateDeviceIconFile(Icon icon, string stIcon)
    {
      string stFile = null;
      if (icon != null)
      {
        stFile = System.IO.Path.GetTempPath()+stIcon;
        System.IO.FileStream stream = System.IO.File.Open(stFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
        try
        {
          icon.Save(stream);
        }
        catch
        {
          // The file was already created, so a failed save can leave an empty or partial file
          // behind while null is returned.
          stFile = null;
        }
        finally
        {
          stream.Close();
        }
      }
      return stFile;
    }

    private DeviceDescriptionBuilder.IBuilderFileRef BuildDeviceIcon(DeviceDescriptionBuilder.IBuilder builder, string stFile, bool bModule, bool bSaftey)
    {
      DeviceDescriptionBuilder.IBuilderFileRef iref = null;
      if (stFile != null && System.IO.File.Exists(stFile))
      {
        string fileid = EthercatDeviceDescriptionConverter.FILEID_DEVICEICON;
        if (bModule)
          fileid = fileid + ".Module";
        // With both flags set the id ends in ".Module.Safety", in that order.
        if (bSaftey)
          fileid = fileid + ".Safety";

        iref = builder.AddFileRef("", "local", fileid, stFile);
      }
      return iref;
    }
  }
}
