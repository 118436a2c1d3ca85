/*
 * Keeps up to three save profiles and writes them to one binary file in the persistent data
 * folder. ProfileInfos holds one profile's progress and copies it into GameManager's and Player's
 * static settings through LoadProfile. ProfilesDatas carries the static three-slot array through
 * BinaryFormatter, and ProfilesBinder limits which type names the formatter will resolve.
 * SaveLoad.Save stores the current profile in its slot before writing the whole array, and Load
 * fills the array again from the file.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class ProfileInfos
{
    public static ProfileInfos currentInstance;

    public string profileName;
    public int currLoop;
    public int bestPattern;
    public int lives;
    public float time;
    public bool godModeUsed;
    public string[] inputs;
    public bool coop;

    public ProfileInfos(string profileName, int currLoop, int bestPattern, int lives, float time, bool godModeUsed, string[] inputs, bool coop)
    {
        this.profileName = profileName;
        this.currLoop = currLoop;
        this.bestPattern = bestPattern;
        this.lives = lives;
        this.time = time;
        this.godModeUsed = godModeUsed;
        this.inputs = inputs;
        this.coop = coop;
    }

    public static ProfileInfos blankProfile(string name)
    {
        // A blank profile marks loop, best pattern and lives with -1 and has null inputs, which
        // LoadProfile does not apply, so the current bindings stay.
        return new ProfileInfos(name, -1, -1, -1, 0f, false, null, false);
    }


    public void LoadProfile()
    {
        GameManager.savedLoop = currLoop;
        GameManager.bestPattern = bestPattern;
        GameManager.savedLives = lives;
        GameManager.savedTime = time;
        GameManager.usedGodMode = godModeUsed;
        if (inputs != null)
        {
            Player.inputs = inputs;
        }
        GameManager.coop = coop;
    }

}


[System.Serializable]
public class ProfilesDatas : ISerializable
{
    public static ProfileInfos[] profilesDatas = new ProfileInfos[3] ;
    public ProfilesDatas()
    {
    }
    //DESERIALIZE
    public ProfilesDatas(SerializationInfo info, StreamingContext context)
    {
        // Deserialization runs this constructor, which replaces the static array. That is how
        // Load's result reaches the rest of the game, not through the returned object.
        profilesDatas = (ProfileInfos[])info.GetValue("datas", typeof(ProfileInfos[]));
        
    }

    //SERIALIZE
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("datas", profilesDatas, typeof(GameManager[]));
       
    }
}


sealed class ProfilesBinder : SerializationBinder
{
    static readonly Type[] allowedTypes =
    {
        typeof(ProfilesDatas),
        typeof(ProfileInfos),
        typeof(ProfileInfos[]),
        typeof(GameManager[]),
        typeof(string),
        typeof(string[])
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Only the full type name is compared and the assembly name is ignored. Any other name
        // throws SerializationException, which DeserializeItem catches.
        foreach (Type t in allowedTypes)
        {
            if (t.FullName == typeName)
            {
                return t;
            }
        }
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}


public static class SaveLoad
{

    static string filePath = Path.Combine(Application.persistentDataPath, "savedDatas.data");
    static IFormatter formatter = new BinaryFormatter { Binder = new ProfilesBinder() };


    static void SerializeItem(string fileName, IFormatter formatter)
    {
        if (File.Exists(filePath) == false)
        {
            File.Create(filePath).Dispose();
        }
        ProfilesDatas datas = new ProfilesDatas();
        // With no profile selected (-1), the slots are written as they are. When Player.inputs is
        // set, the slot is given that same array object rather than a copy.
        if (GameManager.profileNumber != -1)
        {
            ProfilesDatas.profilesDatas[GameManager.profileNumber] = ProfileInfos.currentInstance;
            if (Player.inputs[0] != null)
            {
                ProfilesDatas.profilesDatas[GameManager.profileNumber].inputs = Player.inputs;
            }
        }
        // FileMode.Create replaces any earlier contents of the file.
        FileStream stream = new FileStream(fileName, FileMode.Create);
        
        formatter.Serialize(stream, datas);
        stream.Close();
    }

    static void DeserializeItem(string fileName, IFormatter formatter)
    {
        if (File.Exists(filePath))
        {
            // An empty or unreadable file leaves the profiles empty.
            using (FileStream readStream = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    ProfilesDatas datas = (ProfilesDatas)formatter.Deserialize(readStream);
                }
                catch (SerializationException)
                {
                }
            }
        }
    }



    //SAVE
    public static void Save()
    {
        SerializeItem(filePath, formatter);
    }

    //LOAD
    public static void Load()
    {
        DeserializeItem(filePath, formatter);

    }
}
