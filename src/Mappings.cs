/*
 * Reads the deployment's resource mappings and looks up physical ids by logical name. The source
 * is a JSON object whose LogicalMappings section maps each logical name to a PhysicalResourceId
 * and a ResourceType. Load reads mappings.json from the data folder when the file exists;
 * otherwise it parses a JSON document held in the code, on a pool thread. Both paths store the
 * LogicalMappings section in _mappingsDictionary. GetMapping reads that dictionary and returns an
 * empty string for anything missing, including before a load has finished. MappingsEntry wraps one
 * entry's two values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CloudCanvas
{

    public class MappingsEntry
    {

        public readonly string PhysicalResourceId;
        public readonly string ResourceType;

        public MappingsEntry(string physicalResourceId, string resourceType)
        {
            PhysicalResourceId = physicalResourceId;
            ResourceType = resourceType;
        }

        /// <summary>
        /// Throws KeyNotFoundException if either key is absent from the dictionary.
        /// </summary>
        public MappingsEntry(Dictionary<string, string> entryDictionary)
        {
            PhysicalResourceId = entryDictionary["PhysicalResourceId"];
            ResourceType = entryDictionary["ResourceType"];
        }
    }
    public class Mappings
    {

        private readonly string _mappingsPath;
        private const string MappingsFileName = "mappings.json";
        /// <summary>
        /// The outer key is the logical name and the inner keys are the entry's fields, e.g.
        /// "region" maps to PhysicalResourceId "us-west-2" and ResourceType "Configuration". The
        /// field is null until a load succeeds, and a failed load leaves the previous value in
        /// place.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> _mappingsDictionary;

        /// <summary>
        /// Constructor used when a Mappings object will need to read mappings from disk in the specified data folder
        /// </summary>
        public Mappings(string cloudCanvasDataPath)
        {
            _mappingsPath = Path.Combine(cloudCanvasDataPath, MappingsFileName);
        }

        /// <summary>
        /// Just passes back the mappings file path, to make testing easier.
        /// </summary>
        public string GetMappingsFilePath()
        {
            return _mappingsPath;
        }

        /// <summary>
        /// Get the mapped resource's Physical ID.
        /// </summary>
        /// <returns>the mapped physical resource's id, or an empty string on error.</returns>
        public string GetMapping(string logicalResourceId)
        {
            try
            {
                // Every failure is caught, logged and turned into "": a null dictionary, an absent
                // logical name, or an entry without PhysicalResourceId. Callers test the result
                // with Length == 0.
                return _mappingsDictionary[logicalResourceId]["PhysicalResourceId"];
            }
            catch (Exception e)
            {
                Logging.Debug(String.Format("Couldn't find mapping for {0} : {1}", logicalResourceId, e.ToString()));
                return "";
            }
        }

        /// <summary>
        /// Parses the document chosen by GetInternalMappings. It logs and returns false on
        /// malformed JSON, and on a document without LogicalMappings, because the null index makes
        /// ToString throw into the general catch.
        /// </summary>
        public bool LoadInternal()
        {
            string content = null;
            JObject jsonObject;
            try
            {
                content = GetInternalMappings();

                jsonObject = JObject.Parse(content);
                
                // Serializing the section back to text lets JsonConvert map it onto the nested
                // dictionary type.
                _mappingsDictionary = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(jsonObject["LogicalMappings"].ToString());
            }
            catch (JsonReaderException)
            {
                Logging.Debug(String.Format("Couldn't Parse valid Json from {0}", content));
                return false;
            }
            catch (Exception e)
            {
                Logging.Debug(String.Format("Failed to parse Internal mappings: {0} - error {1}", content, e.ToString()));
                return false;
            }

            if (null == jsonObject)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load the resource mappings
        /// </summary>
        public Task<bool> Load()
        {
            var filePath = GetMappingsFilePath();

            // When the file exists it is used even if it then fails to parse; in that case Load
            // returns false and the mappings held in the code are not tried.
            if (File.Exists(filePath))
            {
                Logging.Debug(String.Format("Found mappings file at {0}.", filePath));
                return LoadFromFile(filePath);
            }

            Logging.Debug(String.Format("No file at {0} - using internal mappings.", filePath));
            // Runs the synchronous parse on a pool thread, so both branches return a Task<bool>.
            return Task<bool>.Factory.StartNew(()=>LoadInternal());
        }

        /// <summary>
        /// Load the resource mappings
        /// </summary>
        public async Task<bool> LoadFromFile(string filePath)
        {
            string contents = null;
            JObject jsonObject;

            try
            {
                // The using declaration disposes the reader when the method exits, so the Close
                // below only releases the file earlier.
                using var reader = new StreamReader(filePath);
                contents = await reader.ReadToEndAsync();

                reader.Close();

                jsonObject = JObject.Parse(contents);

                _mappingsDictionary = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(jsonObject["LogicalMappings"].ToString());

            }
            catch (JsonReaderException)
            {
                Logging.Debug(String.Format("Couldn't Parse valid Json from {0} : file {1}", contents, filePath));

                return false;
            }
            catch (Exception e)
            {
                // Catches I/O errors from opening or reading the file, and a document without a
                // LogicalMappings section.
                Logging.Debug(String.Format("Couldn't read mappings from {0} : {1}", filePath, e.ToString()));

                return false;
            }

            if (null == jsonObject)
            {
                return false;
            }

            return true;
        }

        private bool IsProduction()
        {
            return true;
        }

        /// <summary>
        /// IsProduction's result decides which of the two documents is parsed. Both documents have
        /// the same logical names and differ in their ids and endpoints.
        /// </summary>
        private string GetInternalMappings()
        {
            if (!IsProduction())
            {
                return GetBetaMappings();
            }

            return GetProdMappings();
        }

        private string GetBetaMappings()
        {
            // Each doubled quote in the verbatim string is one quote in the JSON. Credentials
            // reads its endpoint from the region entry and its pool id from
            // PlayerAccessIdentityPool.
            return @"{
                ""LogicalMappings"": {
                    ""CloudGemDefectReporter.ServiceApi"": {
                        ""PhysicalResourceId"": ""https://beta-defect-reporter.example/api"", 
                        ""ResourceType"": ""Custom::ServiceApi""
                    }, 
                    ""CloudGemMetric.ServiceApi"": {
                        ""PhysicalResourceId"": ""https://beta-metric.example/api"", 
                        ""ResourceType"": ""Custom::ServiceApi""
                    }, 
                    ""PlayerAccessIdentityPool"": {
                        ""PhysicalResourceId"": ""us-west-2:BETA_PLAYER_ACCESS_IDENTITY_POOL_ID"", 
                        ""ResourceType"": ""Custom::CognitoIdentityPool""
                    }, 
                    ""PlayerAccessTokenExchange"": {
                        ""PhysicalResourceId"": ""BETA_PLAYER_ACCESS_TOKEN_EXCHANGE_FUNCTION"", 
                        ""ResourceType"": ""AWS::Lambda::Function""
                    }, 
                    ""PlayerLoginIdentityPool"": {
                        ""PhysicalResourceId"": ""us-west-2:BETA_PLAYER_LOGIN_IDENTITY_POOL_ID"", 
                        ""ResourceType"": ""Custom::CognitoIdentityPool""
                    }, 
                    ""account_id"": {
                        ""PhysicalResourceId"": ""BETA_ACCOUNT_ID"", 
                        ""ResourceType"": ""Configuration""
                    }, 
                    ""region"": {
                        ""PhysicalResourceId"": ""us-west-2"", 
                        ""ResourceType"": ""Configuration""
                    }
                }, 
                ""Protected"": false
            }";
        }

        private string GetProdMappings()
        {
            return @"{
                ""LogicalMappings"": {
                    ""CloudGemDefectReporter.ServiceApi"": {
                        ""PhysicalResourceId"": ""https://prod-defect-reporter.example/api"", 
                        ""ResourceType"": ""Custom::ServiceApi""
                    }, 
                    ""CloudGemMetric.ServiceApi"": {
                        ""PhysicalResourceId"": ""https://prod-metric.example/api"", 
                        ""ResourceType"": ""Custom::ServiceApi""
                    }, 
                    ""PlayerAccessIdentityPool"": {
                        ""PhysicalResourceId"": ""us-west-2:PROD_PLAYER_ACCESS_IDENTITY_POOL_ID"", 
                        ""ResourceType"": ""Custom::CognitoIdentityPool""
                    }, 
                    ""PlayerAccessTokenExchange"": {
                        ""PhysicalResourceId"": ""PROD_PLAYER_ACCESS_TOKEN_EXCHANGE_FUNCTION"", 
                        ""ResourceType"": ""AWS::Lambda::Function""
                    }, 
                    ""PlayerLoginIdentityPool"": {
                        ""PhysicalResourceId"": ""us-west-2:PROD_PLAYER_LOGIN_IDENTITY_POOL_ID"", 
                        ""ResourceType"": ""Custom::CognitoIdentityPool""
                    }, 
                    ""account_id"": {
                        ""PhysicalResourceId"": ""PROD_ACCOUNT_ID"", 
                        ""ResourceType"": ""Configuration""
                    }, 
                    ""region"": {
                        ""PhysicalResourceId"": ""us-west-2"", 
                        ""ResourceType"": ""Configuration""
                    }
                }, 
                ""Protected"": false
            }";
        }
    }

}
