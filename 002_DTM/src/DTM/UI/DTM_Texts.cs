/*
 * Looks up UI strings by ID from a resource assembly loaded from disk at run time. Initialize must
 * succeed first to set the shared static ResourceManager; until then every lookup returns the ID
 * itself. A missing or unloadable file raises LanguagePackNotFound with its path.
 */
using Library;
using System;
using System.Resources;
using System.Text;

namespace DTM.UI
{
    public class DTM_Texts : ITextProvider
    {
        private static ResourceManager resourceManager;

        public static EventHandler<string> LanguagePackNotFound;

        public static string Get(string ID)
        {
            return new DTM_Texts().get(ID);
        }

        public string get(string ID)
        {
            if (resourceManager == null)
                return ID;
            try
            {
                string str = resourceManager.GetString(ID);
                // A missing or empty resource also yields the ID, so callers still get displayable
                // text.
                return string.IsNullOrEmpty(str) ? ID : str;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return ID;
            }
        }

        public static void Initialize(string LP_Path)
        {
            try
            {
                if (!(System.IO.File.Exists(LP_Path)))
                {
                    LanguagePackNotFound?.Invoke(null, LP_Path);
                    return;
                }
                System.Reflection.Assembly assembly = System.Reflection.Assembly.UnsafeLoadFrom(LP_Path);
                // The lookups only find strings if the loaded assembly embeds resources under this
                // base name.
                resourceManager = new ResourceManager("LP.Properties.Resources", assembly);
            }
            catch (Exception) { LanguagePackNotFound?.Invoke(null, LP_Path); }
        }
    }
}
