/*
 * Stores key-value data with ES2 in two files: an application-wide file named by applicaionKey and
 * a per-character file named by WebController's character_sn. Readers and writers are opened
 * lazily on first use and kept in static fields. Values written with the Write methods are stored
 * only when SaveApplicationData or SaveUserData saves the file, which then disposes both the
 * writer and the reader of that file so the next call reopens it. Load methods return false,
 * leaving the default value or null, when the file or the tag is missing.
 */
using System.Collections.Generic;

public class SaveDataMgr
{
    static ES2Reader applicationReader;
    static ES2Reader userReader;

    static ES2Writer applicationWriter;
    static ES2Writer userWriter;

    static string applicaionKey = "ApplicationData";

    public class UserDataKey
    {
        public const string FIRSTUPGRADE = "?tag=FIRSTUPGRADE";
    }

    public static bool LoadApplicationData<T>(string identifier, out T data)
    {
        data = default(T);

        // The reader is created only if the file exists and is then reused until
        // SaveApplicationData disposes it.
        if (applicationReader == null)
        {
            if (ES2.Exists(applicaionKey))
            {
                applicationReader = ES2Reader.Create(applicaionKey);
            }
            else
            {
                return false;
            }
        }

        if (applicationReader.TagExists(identifier))
        {
            data = applicationReader.Read<T>(identifier);

            return true;
        }

        return false;
    }

    public static bool LoadUserData<T>(string identifier, out T data)
    {
        data = default(T);

        if (userReader == null)
        {
            // The file name comes from the character_sn current when the reader is created; the
            // reader stays on that file until SaveUserData disposes it, even if the character
            // changes.
            if (ES2.Exists(WebController.Instance.character_sn.ToString()))
            {
                userReader = ES2Reader.Create(WebController.Instance.character_sn.ToString());
            }
            else
            {
                return false;
            }
        }

        if (userReader.TagExists(identifier))
        {
            data = userReader.Read<T>(identifier);

            return true;
        }

        return false;
    }

    public static bool LoadUserListData<T>(string identifier, out List<T> data)
    {
        data = null;

        if (userReader == null)
        {
            if (ES2.Exists(WebController.Instance.character_sn.ToString()))
            {
                userReader = ES2Reader.Create(WebController.Instance.character_sn.ToString());
            }
            else
            {
                return false;
            }
        }

        if (userReader.TagExists(identifier))
        {
            data = userReader.ReadList<T>(identifier);

            return true;
        }

        return false;
    }

    public static bool LoadUserDictionaryData<TKey,TValue>(string identifier, out Dictionary<TKey,TValue> data)
    {
        data = null;

        if (userReader == null)
        {
            if (ES2.Exists(WebController.Instance.character_sn.ToString()))
            {
                userReader = ES2Reader.Create(WebController.Instance.character_sn.ToString());
            }
            else
            {
                return false;
            }
        }

        if (userReader.TagExists(identifier))
        {
            data = userReader.ReadDictionary<TKey, TValue>(identifier);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks a tag without reading it, opening and caching the user reader the same way the Load
    /// methods do.
    /// </summary>
    public static bool ExistUserData(string identifier)
    {
        if (userReader == null)
        {
            if (ES2.Exists(WebController.Instance.character_sn.ToString()))
            {
                userReader = ES2Reader.Create(WebController.Instance.character_sn.ToString());
            }
            else
            {
                return false;
            }
        }

        return userReader.TagExists(identifier);
    }

    public static bool WriteApplicationData<T>(string identifier, T data)
    {
        if (applicationWriter == null)
        {
            applicationWriter = ES2Writer.Create(applicaionKey);
        }

        // Returns false only if ES2Writer.Create gave no writer.
        if (applicationWriter != null)
        {
            // A string[] that arrives as T is cast so ES2's string array Write overload is used;
            // an argument whose static type is already an array picks the T[] overload instead.
            if (data.GetType() == typeof(string[]))
            {
                applicationWriter.Write((string[])(object)data, identifier);
            }
            else
            {
                applicationWriter.Write(data, identifier);
            }
            return true;
        }

        return false;
    }

    public static bool WriteApplicationData<T>(string identifier, T[] data)
    {
        if (applicationWriter == null)
        {
            applicationWriter = ES2Writer.Create(applicaionKey);
        }

        if (applicationWriter != null)
        {
            applicationWriter.Write(data, identifier);

            return true;
        }

        return false;
    }

    public static bool WriteUserData<T>(string identifier, T data)
    {
        if (userWriter == null)
        {
            // The writer is bound to the character_sn at creation and kept until SaveUserData.
            userWriter = ES2Writer.Create(WebController.Instance.character_sn.ToString());
        }

        if (userWriter != null)
        {
            userWriter.Write(data, identifier);
            return true;
        }

        return false;
    }

    public static bool WriteUserData<T>(string identifier, List<T> data)
    {
        if (userWriter == null)
        {
            userWriter = ES2Writer.Create(WebController.Instance.character_sn.ToString());
        }

        if (userWriter != null)
        {
            userWriter.Write(data, identifier);
            return true;
        }

        return false;
    }

    public static bool WriteUserData<TKey, TValue>(string identifier, Dictionary<TKey, TValue> data)
    {
        if (userWriter == null)
        {
            userWriter = ES2Writer.Create(WebController.Instance.character_sn.ToString());
        }

        if (userWriter != null)
        {
            userWriter.Write(data, identifier);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when nothing has been written since the last save; otherwise it saves, then
    /// disposes both the reader and the writer of the file.
    /// </summary>
    public static bool SaveApplicationData()
    {
        if (applicationWriter == null)
            return false;

        applicationWriter.Save();

        DisposeApplicationData();

        return true;
    }

    public static bool SaveUserData()
    {
        if (userWriter == null)
            return false;

        userWriter.Save();

        DisposeUserData();

        return true;
    }

    /// <summary>
    /// Both fields are set to null so the next Load or Write opens a fresh reader or writer on the
    /// file.
    /// </summary>
    static void DisposeApplicationData()
    {
        if (applicationWriter != null)
        {
            applicationWriter.Dispose();
            applicationWriter = null;
        }

        if (applicationReader != null)
        {
            applicationReader.Dispose();
            applicationReader = null;
        }
    }

    static void DisposeUserData()
    {
        if (userWriter != null)
        {
            userWriter.Dispose();
            userWriter = null;
        }

        if (userReader != null)
        {
            userReader.Dispose();
            userReader = null;
        }
    }
}
