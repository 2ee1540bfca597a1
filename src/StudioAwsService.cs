/*
 * Wraps the S3 and SageMaker calls the studio panel uses: listing bucket keys, uploading a file
 * under its content-hash name, downloading to disk, creating folder marker keys and deleting keys.
 * Credentials and both clients are built lazily from the inspector fields on first use and then
 * kept, so later field changes do not reach them. Each network method is async void and reports
 * through its callback, turning failures into false or an empty list instead of throwing to the
 * caller. GetFileHash defines the key naming that the panel also uses to decide whether a local
 * file is already in the bucket.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.SageMaker;
using Amazon.SageMaker.Model;
using Jalvorix;
using Jalvorix.Smartsuit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class StudioAwsService : MonoBehaviour
{

    /// <summary>
    /// A region system name, converted to a RegionEndpoint on each read of _S3Region. Both clients
    /// are built with it unless S3ServiceURL is set.
    /// </summary>
    public string S3Region = RegionEndpoint.USEast1.SystemName;

    private RegionEndpoint _S3Region
    {
        get { return RegionEndpoint.GetBySystemName(S3Region); }
    }

    // create a new symantic-segmentation S3 bucket and put the name here
    public string S3BucketName;
    public string accessKeyID = "YOUR_AWS_ACCESS_KEY_ID";
    public string accessKeySecret = "YOUR_AWS_SECRET_ACCESS_KEY";
    // Empty for the region's own S3 endpoint; otherwise the S3 service to use, e.g. one on this machine.
    public string S3ServiceURL;

    IAmazonS3 _s3Client;
    IAmazonSageMaker _sagemakerClient;
    AWSCredentials _credentials;

    private void Start()
    {
    }

    /// <summary>
    /// Created once from accessKeyID and accessKeySecret and shared by both clients.
    /// </summary>
    private AWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
            {
                _credentials = new BasicAWSCredentials(accessKeyID, accessKeySecret);
            }
            return _credentials;
        }
    }
    /// <summary>
    /// With S3ServiceURL set, the client targets that URL with path-style addressing and no region
    /// endpoint; otherwise it uses the region endpoint.
    /// </summary>
    private IAmazonS3 Client
    {
        get
        {
            if (_s3Client == null)
            {
                _s3Client = string.IsNullOrEmpty(S3ServiceURL)
                    ? new AmazonS3Client(Credentials, _S3Region)
                    : new AmazonS3Client(Credentials, new AmazonS3Config { ServiceURL = S3ServiceURL, ForcePathStyle = true });
            }
            return _s3Client;
        }
    }

    /// <summary>
    /// Uses the S3 region and the shared credentials.
    /// </summary>
    private IAmazonSageMaker ClientSagemaker
    {
        get
        {
            if (_sagemakerClient == null)
            {
                _sagemakerClient = new AmazonSageMakerClient(Credentials, _S3Region);
            }
            return _sagemakerClient;
        }
    }



    public async void GetBucketList()
    {
    }

    /// <summary>
    /// Streams the object to savePath in 8 KB chunks, replacing any existing file. Failures are
    /// logged and reported through onDone(false).
    /// </summary>
    public async void GetObject(string key, string savePath, Action<bool> onDone)
    {
        Debug.Log("Getting object " + key);
        string responseBody = string.Format("fetching {0} from bucket {1}", key, S3BucketName);

        // Process response.
        try
        {
            // Any failure here, such as a missing key, goes to the catch and reports false.
            var response = await Client.GetObjectAsync(S3BucketName, key);

            string filePath = null;
            if (response.ResponseStream != null)
            {
                byte[] buffer = new byte[8192];
                int count;
                // File.Create truncates an existing file, and both streams are closed once the
                // copy loop ends.
                using (FileStream file = File.Create(savePath))
                using (Stream stream = response.ResponseStream)
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        file.Write(buffer, 0, count);
                responseBody += "\n" + filePath;
                onDone?.Invoke(true);
            }
            else
            {
                onDone?.Invoke(false);
            }

            Debug.Log(responseBody);

        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "\n" + e.StackTrace);
            onDone?.Invoke(false);
        }
    }

    [ContextMenu("Open S3 in Browser")]
    public void OpenS3InBrowser()
    {
        // Opens the bucket's page in the S3 web console.
        Application.OpenURL("https://s3.console.aws.amazon.com/s3/buckets/" + S3BucketName + "/?region=us-east-1");
    }

    /// <summary>
    /// Writes a marker object for a folder. The trailing slash is stripped and one is added back,
    /// so "a/b" and "a/b/" both give the key "a/b/", and null gives "/". The object's body is the
    /// folder name itself.
    /// </summary>
    public async void CreateFolder(string folderName, Action<bool> action)
    {
        Debug.Log("About to create folder " + folderName);
        string responseBody = "Retrieving the file";

        folderName = folderName ?? "";
        if (folderName.EndsWith("/"))
        {
            folderName = folderName.Substring(0, folderName.Length - 1);
        }

        responseBody += "\nCreating request object";
        var request = new PutObjectRequest()
        {
            BucketName = S3BucketName,
            StorageClass = S3StorageClass.Standard,
            Key = folderName + "/",
            ContentBody = folderName,
            ContentType = "text/csv",
            CannedACL = S3CannedACL.Private
        };
        responseBody += "\nMaking HTTP post call";

        Debug.Log("Post object : " + responseBody);

        // action receives true after a successful put and false on any exception.
        try
        {
            await Client.PutObjectAsync(request);
            responseBody += string.Format("\nobject {0} posted to bucket {1}", request.Key, request.BucketName);
            action?.Invoke(true);
        }
        catch (System.Exception exception)
        {
            responseBody += "\nException while posting the result object";
            responseBody += string.Format("\n receieved error {0}", exception.ToString());
            action?.Invoke(false);
        }
    }

    /// <summary>
    /// Uploads the file into the folder awsPath under its hash name, the key the panel lists it by.
    /// </summary>
    public async void PostObject(string awsPath, string path, System.Action<bool> action)
    {
        // awsPath must be "" or end with "/", because the hash name is appended directly:
        // "models/" gives "models/" followed by GetFileHash's result. The hash is computed before
        // the upload starts.
        action?.Invoke(await PostObject(awsPath + GetFileHash(path), path));
    }

    /// <summary>
    /// Uploads the file at path to the key awsPath as private text/csv. Returns false on any
    /// exception and writes the error with Console.WriteLine, not to the Unity log.
    /// </summary>
    public async Task<bool> PostObject(string awsPath, string path)
    {
        try
        {
            Debug.Log("About to post object " + path);
            string responseBody = "Retrieving the file";

            // FileMode.OpenOrCreate creates an empty file when path does not exist, and that empty
            // file is what gets uploaded.
            FileStream inputStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
            responseBody += "\nCreating request object";
            var request = new PutObjectRequest()
            {
                BucketName = S3BucketName,
                Key = awsPath,
                InputStream = inputStream,
                CannedACL = S3CannedACL.Private,
                ContentType = "text/csv",
            };
            responseBody += "\nMaking HTTP post call";

            await Client.PutObjectAsync(request);
            Debug.Log("done posting... " + path);

            return true;
        }
        catch (AmazonS3Exception e)
        {
            Console.WriteLine("Error encountered ***. Message:'{0}' when writing an object", e.Message);
            return false;
        }
        catch (System.Exception e)
        {
            Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
            return false;
        }
    }

    /// <summary>
    /// Issues a single ListObjects request and returns the keys of that one response. S3 returns at
    /// most 1000 keys per response, and no continuation is requested. onDone is called in every
    /// case, with an empty or partial list after an exception, which is only logged.
    /// </summary>
    public async void GetObjects(Action<List<string>> onDone)
    {
        Debug.LogError("Fetching aws objects");
        string responseBody = "Fetching all the Objects from " + S3BucketName;

        ListObjectsRequest request = new ListObjectsRequest { BucketName = S3BucketName };

        List<string> result = new List<string>();
        try
        {
            var response = await Client.ListObjectsAsync(request);
            {
                {
                    responseBody += "\n";
                    responseBody += "Got Response \nPrinting now \n";
                    response.S3Objects.ForEach((o) =>
                    {
                        result.Add(o.Key);
                        responseBody += string.Format("{0}\n", o.Key);
                    });
                }
            }
            ;
        }
        catch (Exception exception)
        {
            responseBody += "Got Exception \n";
            responseBody += exception.Message;
            Debug.LogError("Fetched aws : " + responseBody);
        }
        onDone?.Invoke(result);
    }


    /// <summary>
    /// Md5 hash that is unique to the local statement as used by the cloud to store within the context of its location. 
    /// The cloud depends on the filename having this fomrat to understand whether a local copy equals
    /// another copy on the cloud. 
    /// Canned file to use for skeleton training
    /// is 8e1972d42f97f83e10e6b34160eb55fe.Take 001.bvh.mlcsv
    /// if you do not want to have a personalized one!
    /// </summary>
    /// <returns>Returns the md5 in lower-case, followed by the file name and the .mlcsv extension.</returns>
    public string GetFileHash(string filename)
    {
        // Reads the whole file. BitConverter produces "AB-0C"-style hex, so the dashes are removed
        // and the text lowercased: bytes 0xAB and 0x0C become "ab0c". The panel matches keys
        // ending in "/" plus this exact string.
        using (var md5 = MD5.Create())
        {
            using (var file = File.OpenRead(filename))
            {
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", "").ToLowerInvariant() + "." + CrossPlatform.Purename(filename) + ".mlcsv";
            }
        }
    }


    /// <summary>
    /// Deletes a single key through a batch delete request. Deleting a folder marker such as "a/"
    /// removes only that key, not the keys under it.
    /// </summary>
    public async void DeleteObject(string path, Action<bool> action)
    {
        string responseBody = string.Format("deleting {0} from bucket {1}", path, S3BucketName);

        List<KeyVersion> keys = new List<KeyVersion>();
        keys.Add(new KeyVersion { Key = path });
        DeleteObjectsRequest request = new DeleteObjectsRequest
        {
            BucketName = S3BucketName,
            Objects = keys
        };

        try
        {
            DeleteObjectsResponse response = await Client.DeleteObjectsAsync(request);
            {
                {
                    responseBody += "\n";
                    responseBody += "Got Response \n \n";
                    responseBody += string.Format("deleted objects \n");
                    response.DeletedObjects.ForEach((dObj) =>
                    {
                        responseBody += dObj.Key;
                    });
                    // true as soon as the request returns; false only when it throws.
                    action?.Invoke(true);
                }
            }
            ;
        }
        catch (Exception)
        {
            responseBody += "Got Exception \n";
            action?.Invoke(false);
        }

        Debug.Log("Delete object : " + responseBody);
    }

    /// <summary>
    /// Only logs the names of SageMaker notebook instances; nothing is returned.
    /// </summary>
    public async void ListNotebooks()
    {
        string responseBody = "Fetching the notebook instances";
        try
        {
            var response = await ClientSagemaker.ListNotebookInstancesAsync(new ListNotebookInstancesRequest());
            responseBody += "\nGot Response \n";
            response.NotebookInstances.ForEach((n) =>
            {
                responseBody += string.Format("{0}\n", n.NotebookInstanceName);
            });
        }
        catch (Exception exception)
        {
            responseBody += "\nGot Exception \n";
            responseBody += exception.Message;
        }
        Debug.Log("Notebooks : " + responseBody);
    }

    /// <summary>
    /// Builds an S3 browser-upload policy JSON that expires 24 hours from now in UTC. It requires
    /// this bucket, a private ACL, the exact content type and a key prefix. Inputs are trimmed
    /// first, and an empty value or a key starting with "/" throws ArgumentException.
    /// </summary>
    private String GetPostPolicy(String bucketName, String key, String contentType)
    {
        bucketName = bucketName.Trim();
        key = key.Trim();

        if (!string.IsNullOrEmpty(key) && key[0] == '/')
        {
            throw new ArgumentException("uploadFileName cannot start with / ");
        }
        contentType = contentType.Trim();

        if (string.IsNullOrEmpty(bucketName))
        {
            throw new ArgumentException("bucketName cannot be null or empty. It's required to build post policy");
        }
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentException("uploadFileName cannot be null or empty. It's required to build post policy");
        }
        if (string.IsNullOrEmpty(contentType))
        {
            throw new ArgumentException("contentType cannot be null or empty. It's required to build post policy");
        }
        String policyString = null;

        // The key prefix is everything up to and including the last slash, so "models/x.csv"
        // allows keys starting with "models/"; a key with no slash allows any key.
        int lastIndexOf = key.LastIndexOf('/');
        if (lastIndexOf == -1)
        {
            policyString = "{\"expiration\": \"" + DateTime.UtcNow.AddHours(24).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"," +
                    "\"conditions\": [" +
                    "{\"bucket\": \"" + bucketName + "\"}," +
                    "[\"starts-with\", \"$key\", \"\"]," +
                    "{\"acl\": \"" + "private" + "\"}," +
                    "[\"eq\", \"$Content-Type\", \"" + contentType + "\"]" +
                    "]}";
        }
        else
        {
            policyString = "{\"expiration\": \"" + DateTime.UtcNow.AddHours(24).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"," +
                    "\"conditions\": [" +
                    "{\"bucket\": \"" + bucketName + "\"}," +
                    "[\"starts-with\", \"$key\", \"" + key.Substring(0, lastIndexOf) + "/\"]," +
                    "{\"acl\": \"" + "private" + "\"}," +
                    "[\"eq\", \"$Content-Type\", \"" + contentType + "\"]" +
                    "]}";
        }
        return policyString;
    }
}
