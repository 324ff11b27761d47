/*
 * Serializes and parses the JSON of a defect reporter service, plus four request classes that use
 * these models. Each model writes itself with AddRequestBody, property by property in a fixed
 * order. It reads itself with ParseResponse, a token loop that matches names exactly and hands
 * arrays and nested objects to the child's own ParseResponse. Each child parse reads through its
 * own closing token, so the parent loop resumes at its next property and stops only at its own
 * EndObject or EndArray. Each request pairs an HTTP method and path with a body model, a result
 * model, or both.
 */
namespace CloudCanvas.DefectReporter
{
    using Newtonsoft.Json;
    /// <summary>
    /// A list of strings that writes itself as a JSON array and fills itself from one; the models
    /// use it for predefines and comments.
    /// </summary>
    public class StringList : System.Collections.Generic.List<string>
    {
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            // Element order is kept, so a list holding "a" then "b" becomes ["a","b"], and an
            // empty list still writes [] rather than leaving the property out.
            jsonWriter.WriteStartArray();
            foreach(string element in this)
            {
                // A null entry is written as a JSON null.
                jsonWriter.WriteValue(element);
            }
            jsonWriter.WriteEndArray();
        }
        
        /// <summary>
        /// Expects the reader on the property name or just before the array. The first Read lands
        /// on StartArray, which neither test matches, and the loop then keeps String tokens until
        /// EndArray. Tokens that are not strings are skipped, so ["a",3,null,"b"] yields "a" and
        /// "b". Items are appended, so parsing into a list that already has entries keeps the old
        /// ones. It returns true whatever it reads.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                // Stopping here leaves the reader on this array's EndArray, which the caller's
                // next Read steps past.
                if(jsonReader.TokenType == JsonToken.EndArray)
                    break;
                if(jsonReader.TokenType == JsonToken.String)
                {
                    // Value holds the string itself for a String token, so ToString returns it
                    // unchanged.
                    string newItem = jsonReader.Value.ToString();
                    Add(newItem);
                }
            }
            return true;
        }
    }
    /// <summary>
    /// One field description: a title, a character limit, a default, a list of predefined values, a
    /// multiple-selection flag and a type string. CustomField opens with the same six properties.
    /// </summary>
    public class ObjectFieldProperty
    {
        public string _title;
        public int _maxChars;
        public string _defaultValue;
        public StringList _predefines;
        public bool _multipleSelect;
        public string _type;
        
        /// <summary>
        /// Only the list is created. Strings start null, _maxChars at 0 and _multipleSelect false,
        /// and those values stay when a reply omits the property.
        /// </summary>
        public ObjectFieldProperty()
        {
            _predefines = new StringList();
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            // Writes one object with all six properties in this order. A null string field becomes
            // a JSON null rather than being left out.
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("title");
            jsonWriter.WriteValue(_title);
            jsonWriter.WritePropertyName("maxChars");
            jsonWriter.WriteValue(_maxChars);
            jsonWriter.WritePropertyName("defaultValue");
            jsonWriter.WriteValue(_defaultValue);
            jsonWriter.WritePropertyName("predefines");
            // The list writes its own array directly after the property name, so it must not open
            // or close an object itself.
            _predefines.AddRequestBody(jsonWriter);
            jsonWriter.WritePropertyName("multipleSelect");
            jsonWriter.WriteValue(_multipleSelect);
            jsonWriter.WritePropertyName("type");
            jsonWriter.WriteValue(_type);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// Reads properties until this object's EndObject. Each known name reads its value with the
        /// matching ReadAs call or a child parse, then continues. An unknown name with a scalar
        /// value falls through, and the loop's next Read steps over that value. Names are compared
        /// exactly, so "Title" is ignored. A repeated name overwrites a scalar but appends again to
        /// predefines.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "title")
                    {
                        _title = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "maxChars")
                    {
                        // ReadAsInt32 returns null for a JSON null, and .Value then throws
                        // InvalidOperationException, so maxChars must be a number whenever it is
                        // present.
                        _maxChars = jsonReader.ReadAsInt32().Value;
                        continue;
                    }
                    if (currentProperty == "defaultValue")
                    {
                        _defaultValue = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "predefines")
                    {
                        // The reader is on the property name here; the child parse reads the array
                        // through its EndArray, so this loop resumes at the next property name.
                        _predefines.ParseResponse(jsonReader);
                        continue;
                    }
                    if (currentProperty == "multipleSelect")
                    {
                        // Same rule as maxChars: a JSON null here makes .Value throw.
                        _multipleSelect = jsonReader.ReadAsBoolean().Value;
                        continue;
                    }
                    if (currentProperty == "type")
                    {
                        _type = jsonReader.ReadAsString();
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Array of ObjectFieldProperty, held as the properties of a CustomField.
    /// </summary>
    public class CustomFieldPropertyProperties : System.Collections.Generic.List<ObjectFieldProperty>
    {
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartArray();
            foreach(ObjectFieldProperty element in this)
            {
                element.AddRequestBody(jsonWriter);
            }
            jsonWriter.WriteEndArray();
        }
        
        /// <summary>
        /// Creates one ObjectFieldProperty per StartObject in the array and lets it read through
        /// its own EndObject. The loop then sees the next StartObject or this array's EndArray.
        /// Elements that are not objects are skipped, and new items go after any existing ones.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndArray)
                    break;
                if(jsonReader.TokenType == JsonToken.StartObject)
                {
                    ObjectFieldProperty newItem = new ObjectFieldProperty();
                    newItem.ParseResponse(jsonReader);
                    Add(newItem);
                }
            }
            return true;
        }
    }
    /// <summary>
    /// A field definition for the client configuration: the six ObjectFieldProperty properties plus
    /// a properties array of ObjectFieldProperty, so nesting stops one level down.
    /// </summary>
    public class CustomField
    {
        public string _title;
        public int _maxChars;
        public string _defaultValue;
        public StringList _predefines;
        public bool _multipleSelect;
        public string _type;
        public CustomFieldPropertyProperties _properties;
        
        /// <summary>
        /// Both lists exist from construction, so writing an untouched instance gives empty arrays
        /// rather than nulls.
        /// </summary>
        public CustomField()
        {
            _predefines = new StringList();
            _properties = new CustomFieldPropertyProperties();
        }
        /// <summary>
        /// The same six properties in the same order as ObjectFieldProperty, then properties as an
        /// array of objects.
        /// </summary>
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("title");
            jsonWriter.WriteValue(_title);
            jsonWriter.WritePropertyName("maxChars");
            jsonWriter.WriteValue(_maxChars);
            jsonWriter.WritePropertyName("defaultValue");
            jsonWriter.WriteValue(_defaultValue);
            jsonWriter.WritePropertyName("predefines");
            _predefines.AddRequestBody(jsonWriter);
            jsonWriter.WritePropertyName("multipleSelect");
            jsonWriter.WriteValue(_multipleSelect);
            jsonWriter.WritePropertyName("type");
            jsonWriter.WriteValue(_type);
            jsonWriter.WritePropertyName("properties");
            _properties.AddRequestBody(jsonWriter);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// Same parsing rules as ObjectFieldProperty. The properties value goes to the list parser,
        /// which builds one ObjectFieldProperty per object.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "title")
                    {
                        _title = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "maxChars")
                    {
                        _maxChars = jsonReader.ReadAsInt32().Value;
                        continue;
                    }
                    if (currentProperty == "defaultValue")
                    {
                        _defaultValue = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "predefines")
                    {
                        _predefines.ParseResponse(jsonReader);
                        continue;
                    }
                    if (currentProperty == "multipleSelect")
                    {
                        _multipleSelect = jsonReader.ReadAsBoolean().Value;
                        continue;
                    }
                    if (currentProperty == "type")
                    {
                        _type = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "properties")
                    {
                        _properties.ParseResponse(jsonReader);
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Array of CustomField, held as the clientConfiguration property of ClientConfiguration.
    /// </summary>
    public class ClientConfigurationPropertyClientConfiguration : System.Collections.Generic.List<CustomField>
    {
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartArray();
            foreach(CustomField element in this)
            {
                element.AddRequestBody(jsonWriter);
            }
            jsonWriter.WriteEndArray();
        }
        
        /// <summary>
        /// For [{"title":"A"},{"title":"B"}] it reads StartArray (skipped), then a StartObject
        /// where a new CustomField reads title A through its EndObject. The same happens for B,
        /// then EndArray ends the loop with two items in reply order.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndArray)
                    break;
                if(jsonReader.TokenType == JsonToken.StartObject)
                {
                    CustomField newItem = new CustomField();
                    newItem.ParseResponse(jsonReader);
                    Add(newItem);
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Top-level body of the client configuration requests: one object whose only property is the
    /// clientConfiguration array. PutClientconfigurationRequest sends it and
    /// GetClientconfigurationRequest reads it.
    /// </summary>
    public class ClientConfiguration
    {
        public ClientConfigurationPropertyClientConfiguration _clientConfiguration;
        
        public ClientConfiguration()
        {
            _clientConfiguration = new ClientConfigurationPropertyClientConfiguration();
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("clientConfiguration");
            _clientConfiguration.AddRequestBody(jsonWriter);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// Works whether the reader starts before the object or on its StartObject: the first Read
        /// reaches either the StartObject, which neither test matches, or the first property. The
        /// nested array parse appends, so a reused instance accumulates fields from each reply.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "clientConfiguration")
                    {
                        _clientConfiguration.ParseResponse(jsonReader);
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// A single status string, returned by the status request and by the configuration update.
    /// </summary>
    public class ServiceStatus
    {
        public string _status;
        public ServiceStatus()
        {
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("status");
            jsonWriter.WriteValue(_status);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// A reply without status leaves _status null, or at its previous value on a reused
        /// instance.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "status")
                    {
                        _status = jsonReader.ReadAsString();
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Two counts sent as the body of PostServiceUploadRequest; the reply carries one array of
    /// field sets for each kind.
    /// </summary>
    public class UploadRequest
    {
        public int _NumberOfEncryptedPosts;
        public int _NumberOfUnencryptedPosts;
        
        public UploadRequest()
        {
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("NumberOfEncryptedPosts");
            jsonWriter.WriteValue(_NumberOfEncryptedPosts);
            jsonWriter.WritePropertyName("NumberOfUnencryptedPosts");
            jsonWriter.WriteValue(_NumberOfUnencryptedPosts);
            jsonWriter.WriteEndObject();
        }
        
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "NumberOfEncryptedPosts")
                    {
                        // A JSON null here makes .Value throw, as does one in the next property.
                        _NumberOfEncryptedPosts = jsonReader.ReadAsInt32().Value;
                        continue;
                    }
                    if (currentProperty == "NumberOfUnencryptedPosts")
                    {
                        _NumberOfUnencryptedPosts = jsonReader.ReadAsInt32().Value;
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// One set of string fields from the upload reply. It differs from
    /// UnencryptedPresignedPostFields only by AmzServerSideEncryption, and each value is kept as
    /// the string the reply gave.
    /// </summary>
    public class EncryptedPresignedPostFields
    {
        public string _AmzSignature;
        public string _AmzServerSideEncryption;
        public string _AmzCredential;
        public string _AmzDate;
        public string _AmzSecurityToken;
        public string _AmzAlgorithm;
        public string _Key;
        public string _Policy;
        public EncryptedPresignedPostFields()
        {
        }
        /// <summary>
        /// Writes all eight properties in declaration order, nulls included.
        /// </summary>
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("AmzSignature");
            jsonWriter.WriteValue(_AmzSignature);
            jsonWriter.WritePropertyName("AmzServerSideEncryption");
            jsonWriter.WriteValue(_AmzServerSideEncryption);
            jsonWriter.WritePropertyName("AmzCredential");
            jsonWriter.WriteValue(_AmzCredential);
            jsonWriter.WritePropertyName("AmzDate");
            jsonWriter.WriteValue(_AmzDate);
            jsonWriter.WritePropertyName("AmzSecurityToken");
            jsonWriter.WriteValue(_AmzSecurityToken);
            jsonWriter.WritePropertyName("AmzAlgorithm");
            jsonWriter.WriteValue(_AmzAlgorithm);
            jsonWriter.WritePropertyName("Key");
            jsonWriter.WriteValue(_Key);
            jsonWriter.WritePropertyName("Policy");
            jsonWriter.WriteValue(_Policy);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// Each property is read with ReadAsString and matched by exact, case-sensitive name. A
        /// property missing from the reply stays null.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "AmzSignature")
                    {
                        _AmzSignature = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzServerSideEncryption")
                    {
                        _AmzServerSideEncryption = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzCredential")
                    {
                        _AmzCredential = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzDate")
                    {
                        _AmzDate = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzSecurityToken")
                    {
                        _AmzSecurityToken = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzAlgorithm")
                    {
                        _AmzAlgorithm = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "Key")
                    {
                        _Key = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "Policy")
                    {
                        _Policy = jsonReader.ReadAsString();
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Array of EncryptedPresignedPostFields, in reply order.
    /// </summary>
    public class UploadRequestResultsPropertyEncryptedPresignedPostFieldsArray : System.Collections.Generic.List<EncryptedPresignedPostFields>
    {
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartArray();
            foreach(EncryptedPresignedPostFields element in this)
            {
                element.AddRequestBody(jsonWriter);
            }
            jsonWriter.WriteEndArray();
        }
        
        /// <summary>
        /// Builds one item per StartObject until EndArray, appending after any items already held.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndArray)
                    break;
                if(jsonReader.TokenType == JsonToken.StartObject)
                {
                    EncryptedPresignedPostFields newItem = new EncryptedPresignedPostFields();
                    newItem.ParseResponse(jsonReader);
                    Add(newItem);
                }
            }
            return true;
        }
    }
    /// <summary>
    /// The same fields as EncryptedPresignedPostFields without AmzServerSideEncryption. If a reply
    /// does carry that property with a string value, the parse below steps over it.
    /// </summary>
    public class UnencryptedPresignedPostFields
    {
        public string _AmzSignature;
        public string _AmzCredential;
        public string _AmzDate;
        public string _AmzSecurityToken;
        public string _AmzAlgorithm;
        public string _Key;
        public string _Policy;
        public UnencryptedPresignedPostFields()
        {
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("AmzSignature");
            jsonWriter.WriteValue(_AmzSignature);
            jsonWriter.WritePropertyName("AmzCredential");
            jsonWriter.WriteValue(_AmzCredential);
            jsonWriter.WritePropertyName("AmzDate");
            jsonWriter.WriteValue(_AmzDate);
            jsonWriter.WritePropertyName("AmzSecurityToken");
            jsonWriter.WriteValue(_AmzSecurityToken);
            jsonWriter.WritePropertyName("AmzAlgorithm");
            jsonWriter.WriteValue(_AmzAlgorithm);
            jsonWriter.WritePropertyName("Key");
            jsonWriter.WriteValue(_Key);
            jsonWriter.WritePropertyName("Policy");
            jsonWriter.WriteValue(_Policy);
            jsonWriter.WriteEndObject();
        }
        
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "AmzSignature")
                    {
                        _AmzSignature = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzCredential")
                    {
                        _AmzCredential = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzDate")
                    {
                        _AmzDate = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzSecurityToken")
                    {
                        _AmzSecurityToken = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "AmzAlgorithm")
                    {
                        _AmzAlgorithm = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "Key")
                    {
                        _Key = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "Policy")
                    {
                        _Policy = jsonReader.ReadAsString();
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Array of UnencryptedPresignedPostFields, in reply order.
    /// </summary>
    public class UploadRequestResultsPropertyUnencryptedPresignedPostFieldsArray : System.Collections.Generic.List<UnencryptedPresignedPostFields>
    {
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartArray();
            foreach(UnencryptedPresignedPostFields element in this)
            {
                element.AddRequestBody(jsonWriter);
            }
            jsonWriter.WriteEndArray();
        }
        
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndArray)
                    break;
                if(jsonReader.TokenType == JsonToken.StartObject)
                {
                    UnencryptedPresignedPostFields newItem = new UnencryptedPresignedPostFields();
                    newItem.ParseResponse(jsonReader);
                    Add(newItem);
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Reply of PostServiceUploadRequest: a Url string and one array for each kind of field set.
    /// </summary>
    public class UploadRequestResults
    {
        public string _Url;
        public UploadRequestResultsPropertyEncryptedPresignedPostFieldsArray _EncryptedPresignedPostFieldsArray;
        public UploadRequestResultsPropertyUnencryptedPresignedPostFieldsArray _UnencryptedPresignedPostFieldsArray;
        
        public UploadRequestResults()
        {
            _EncryptedPresignedPostFieldsArray = new UploadRequestResultsPropertyEncryptedPresignedPostFieldsArray();
            _UnencryptedPresignedPostFieldsArray = new UploadRequestResultsPropertyUnencryptedPresignedPostFieldsArray();
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("Url");
            jsonWriter.WriteValue(_Url);
            jsonWriter.WritePropertyName("EncryptedPresignedPostFieldsArray");
            _EncryptedPresignedPostFieldsArray.AddRequestBody(jsonWriter);
            jsonWriter.WritePropertyName("UnencryptedPresignedPostFieldsArray");
            _UnencryptedPresignedPostFieldsArray.AddRequestBody(jsonWriter);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// The two array lengths come from the reply, not from the counts in UploadRequest. Parsing
        /// into a reused instance appends to both arrays.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "Url")
                    {
                        _Url = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "EncryptedPresignedPostFieldsArray")
                    {
                        // The child parse consumes the whole array, so the next token this loop
                        // reads is the following property name or the closing EndObject.
                        _EncryptedPresignedPostFieldsArray.ParseResponse(jsonReader);
                        continue;
                    }
                    if (currentProperty == "UnencryptedPresignedPostFieldsArray")
                    {
                        _UnencryptedPresignedPostFieldsArray.ParseResponse(jsonReader);
                        continue;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// An identifier string paired with a list of comment strings, written and read as
    /// {"universal_unique_identifier": ..., "comments": [...]}.
    /// </summary>
    public class ReportComments
    {
        public string _universal_unique_identifier;
        public StringList _comments;
        
        public ReportComments()
        {
            _comments = new StringList();
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("universal_unique_identifier");
            jsonWriter.WriteValue(_universal_unique_identifier);
            jsonWriter.WritePropertyName("comments");
            _comments.AddRequestBody(jsonWriter);
            jsonWriter.WriteEndObject();
        }
        
        /// <summary>
        /// A missing identifier stays null; comments are appended to any already in the list.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "universal_unique_identifier")
                    {
                        _universal_unique_identifier = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "comments")
                    {
                        _comments.ParseResponse(jsonReader);
                        continue;
                    }
                }
            }
            return true;
        }
    }
        /// <summary>
        /// Sends the ClientConfiguration in _client_configuration as the body of a PUT to
        /// /clientconfiguration and reads the reply into the ServiceStatus in _Result.
        /// AddRequestBody serializes the contents current at that moment, so fill
        /// _client_configuration first.
        /// </summary>
        public class PutClientconfigurationRequest : JsonServiceRequest
        {
            public ClientConfiguration _client_configuration;
            public ServiceStatus _Result;
            public PutClientconfigurationRequest() : base(System.Net.Http.HttpMethod.Put, "/clientconfiguration")
            {
                _client_configuration = new ClientConfiguration();
                _Result = new ServiceStatus();
            }
            /// <summary>
            /// Writes the whole body as one object through the writer from GetJsonWriter, then
            /// returns true.
            /// </summary>
            public override bool AddRequestBody()
            {
                JsonWriter jsonWriter = GetJsonWriter();
                _client_configuration.AddRequestBody(jsonWriter);
                return true;
            }
            /// <summary>
            /// All four requests below return this same name.
            /// </summary>
            public override string GetLogicalServiceName()
            {
                return "CloudGemDefectReporter.ServiceApi";
            }
            /// <summary>
            /// Hands the reader to the status model and returns true whatever the reply contains.
            /// </summary>
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
        /// <summary>
        /// GET /clientconfiguration with no body override here. The reply object fills the
        /// ClientConfiguration in _Result.
        /// </summary>
        public class GetClientconfigurationRequest : JsonServiceRequest
        {
            public ClientConfiguration _Result;
            public GetClientconfigurationRequest() : base(System.Net.Http.HttpMethod.Get, "/clientconfiguration")
            {
                _Result = new ClientConfiguration();
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemDefectReporter.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
        /// <summary>
        /// GET /service/status; the reply fills the ServiceStatus in _Result.
        /// </summary>
        public class GetServiceStatusRequest : JsonServiceRequest
        {
            public ServiceStatus _Result;
            public GetServiceStatusRequest() : base(System.Net.Http.HttpMethod.Get, "/service/status")
            {
                _Result = new ServiceStatus();
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemDefectReporter.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
        /// <summary>
        /// POSTs the two counts in _request_content to /service/upload and parses the reply's Url
        /// and field arrays into _Result.
        /// </summary>
        public class PostServiceUploadRequest : JsonServiceRequest
        {
            public UploadRequest _request_content;
            public UploadRequestResults _Result;
            public PostServiceUploadRequest() : base(System.Net.Http.HttpMethod.Post, "/service/upload")
            {
                _request_content = new UploadRequest();
                _Result = new UploadRequestResults();
            }
            /// <summary>
            /// Set both counts before this runs; untouched, they go out as 0.
            /// </summary>
            public override bool AddRequestBody()
            {
                JsonWriter jsonWriter = GetJsonWriter();
                _request_content.AddRequestBody(jsonWriter);
                return true;
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemDefectReporter.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
}
