using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Stores data as JSON files under Application.persistentDataPath. An encrypted file is AES
/// ciphertext (the random IV first, then the data) and only reads back when loaded encrypted.
/// </summary>
public class JsonDataService : IDataService
{
    private const string KEY = "jA7q0Zt4VbL2mX9sPc1WnR6dFh3Ku8Ye";

    public bool SaveData<T>(string RelativePath, T Data, bool Encrypted)
    {
        string path = Application.persistentDataPath + RelativePath;

        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The old file is replaced, not appended to.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using FileStream stream = File.Create(path);
            if (Encrypted)
            {
                WriteEncryptedData(Data, stream);
            }
            else
            {
                using StreamWriter writer = new StreamWriter(stream);
                writer.Write(JsonConvert.SerializeObject(Data));
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"Unable to save data due to: {e.Message} {e.StackTrace}");
            return false;
        }
    }

    private void WriteEncryptedData<T>(T Data, FileStream Stream)
    {
        using Aes aesProvider = Aes.Create();
        aesProvider.Key = Encoding.ASCII.GetBytes(KEY);
        aesProvider.GenerateIV();
        Stream.Write(aesProvider.IV, 0, aesProvider.IV.Length);

        using ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor();
        using CryptoStream cryptoStream = new CryptoStream(Stream, cryptoTransform, CryptoStreamMode.Write);
        cryptoStream.Write(Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(Data)));
    }

    /// <summary>
    /// Throws when the file is missing or cannot be read back as T, so the caller can start over
    /// with fresh data.
    /// </summary>
    public T LoadData<T>(string RelativePath, bool Encrypted)
    {
        string path = Application.persistentDataPath + RelativePath;

        if (!File.Exists(path))
        {
            Debug.LogError($"Cannot load file at {path}. File does not exist!");
            throw new FileNotFoundException($"{path} does not exist!");
        }

        try
        {
            T data;
            if (Encrypted)
            {
                data = ReadEncryptedData<T>(path);
            }
            else
            {
                data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            // An empty file parses to nothing; that is not data either.
            if (data == null)
            {
                throw new InvalidDataException($"{path} holds no data!");
            }
            return data;
        }
        catch (Exception e)
        {
            Debug.LogError($"Failed to load data due to: {e.Message} {e.StackTrace}");
            throw;
        }
    }

    private T ReadEncryptedData<T>(string Path)
    {
        byte[] fileBytes = File.ReadAllBytes(Path);
        using Aes aesProvider = Aes.Create();
        aesProvider.Key = Encoding.ASCII.GetBytes(KEY);
        aesProvider.IV = fileBytes[..aesProvider.IV.Length];

        using ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor();
        using MemoryStream decryptionStream = new MemoryStream(fileBytes, aesProvider.IV.Length, fileBytes.Length - aesProvider.IV.Length);
        using CryptoStream cryptoStream = new CryptoStream(decryptionStream, cryptoTransform, CryptoStreamMode.Read);
        using StreamReader reader = new StreamReader(cryptoStream);

        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
    }
}
