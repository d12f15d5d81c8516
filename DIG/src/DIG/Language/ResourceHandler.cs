using System;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace DIG.Language {
	public class ResourceHandler {
		private ResourceManager rmDialogs;
		private ResourceManager rmMessages;
		private ResourceManager rmErrors;
		private ResourceManager rmBitmaps;
		
		
		public ResourceHandler(Type callingType, string resourceNamespace) {
			GetResourceManager(callingType, resourceNamespace);
		}

        public void GetResourceManager(Type callingType, string resourceNamespace)
        {
			Assembly assembly = callingType.Assembly;
			// The base names are the namespace plus ".Dialogs", ".Messages", ".Errors" or
			// ".Bitmaps", read from the calling type's assembly.
			rmDialogs = new ResourceManager(resourceNamespace+".Dialogs", assembly );
			rmMessages = new ResourceManager(resourceNamespace+".Messages", assembly );
			rmErrors = new ResourceManager(resourceNamespace+".Errors", assembly );
			rmBitmaps = new ResourceManager(resourceNamespace+".Bitmaps", assembly );
        }
      
        

		public string GetString(string resourceName)
		{
			string s = rmDialogs.GetString(resourceName);
			// A null result and an empty text are treated alike, so an empty resource can never
			// blank a caption.
			if(s != null && s!="") 
				return s;
			else 
				return resourceName;
		}

		public string GetMessage(string resourceName)
		{
			string s = rmMessages.GetString(resourceName);
			if(s != null && s!="") 
				return s;
			else 
				return resourceName;
		}

		public string GetError(string resourceName)
		{
			string s = rmErrors.GetString(resourceName);
			if(s != null && s!="") 
				return s;
			else 
				return resourceName;
		}


		/// <summary>
		/// Placeholders are filled only when a text exists; a missing key comes back unformatted.
		/// string.Format throws a FormatException if the text refers to more arguments than were
		/// passed.
		/// </summary>
		public string GetString(string resourceName, params Object[] args)
		{
			string s = rmDialogs.GetString(resourceName);
			if (s != null && s != "")
				return string.Format(s, args);
			else
				return resourceName;
		}

	


        public string GetMessage(string resourceName, params Object[] args)
		{
			string s = rmMessages.GetString(resourceName);
			if(s != null && s!="") 
				return string.Format(s, args);
			else 
				return resourceName;
		}

		public string GetError(string resourceName, params Object[] args)
		{
			string s = rmErrors.GetString(resourceName);
			if(s != null && s!="") 
				return string.Format(s, args);
			else 
				return resourceName;
		}

        public void SetControlTexts(Control container) {
            
            // The container itself is looked up as Name_Name first, then as Name.
            setControlText(container, container.Name);
        }

        private void setControlText(Control control, string containerName)
        {
            try
            {
                ////This function writes a control text, which has been saved in a resource file. it uses the following convention:
                ////it tries now the combination containerName + "_" + controlname as an identifier for the resouce file
                ////ex: ContainerName "Main" and Menu Control Name "File" results in Main_File.
                ////if that is not found it tries only the control name, ex: File
                ////if that is not found it retains the old text.
                
                Console.WriteLine("setControlText " + control.Name);
                string resName = containerName + "_" + control.Name;
                string txt = this.GetString(resName);
                // GetString hands back the key itself when no text is found, so matching it
                // against resName detects a miss. A resource whose text equals its own key also
                // counts as missing.
                if (txt != null && txt != resName) {
                    control.Text = txt;
                }
                else {
                    txt = this.GetString(control.Name);
                    if (txt != null && txt != control.Name) {
                        control.Text = txt;
                    }
                    else {
                        control.Text = control.Text;
                    }
                }
            }
            catch { }

            // Children get the top window's name, not their direct parent's, so a nested control
            // still looks up Main_File. The walk continues even when setting a text failed above.
            for (int i = 0; i < control.Controls.Count; i++) {
                setControlText(control.Controls[i], containerName);
                
            }
            
        }

      
		
		
		public Bitmap GetBitmap(string resourceName) 
		{
			object o = rmBitmaps.GetObject(resourceName);
			
			// Both a missing resource and a non-bitmap object end in an exception.
			if(o is Bitmap)
				return (Bitmap)o;
			else 
				throw new Exception("Resource '" + resourceName +" not found or no Bitmap");

		}

	}
}
