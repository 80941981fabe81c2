/*
 * Resolves an XML entity URI to a read-only file stream. It first tries the URI's local path if
 * that file exists, and otherwise a file of the same name in the dtd folder under the current
 * application's install location. Errors in either attempt are swallowed, so an entity that cannot
 * be found yields null.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;


namespace NorleNo.Common.Base
{
    public class CyXmlResolver : XmlResolver
    {
        private ICredentials m_creds;

        public override ICredentials Credentials
        {
            set { m_creds = value; }
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            string absolutePath = absoluteUri.LocalPath;

            // Failing means that we should check the installation directory.
            Stream stream = null;
            // May throw an exception depending on which method is used to access LocalPath.
            try
            {
                if (File.Exists(absoluteUri.LocalPath))
                {
                    stream = new FileStream(absoluteUri.LocalPath, FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception e)
            {
                e.Equals(e);
            }

            // Only the file name is kept, so a URI for x/y/foo.dtd looks for dtd/foo.dtd under the
            // install location.
            if (null == stream)
            {
                string app_folder = CyApp.GetCurrentApp().InstallLocation;
                app_folder = Path.Combine(app_folder, "dtd");
                app_folder = Path.Combine(app_folder, Path.GetFileName(absolutePath));
                try
                {
                    stream = new FileStream(app_folder, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                { }
            }
            return stream;
        }
    }
}
