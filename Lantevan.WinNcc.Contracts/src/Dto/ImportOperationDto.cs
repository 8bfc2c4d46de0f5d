/*
 * Describes one import analysis result of a given category with one or two model and message
 * pairs, and defines equality by a SHA-256 digest of those values, so equal results collapse in
 * hash sets and dictionaries. The constructors fill both the serialized fields and the Messages
 * sequence used for display; HashString builds the comparison key lazily for Equals and
 * GetHashCode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class ImportOperationDto
    {
        /// <summary>
        /// Cache behind HashString; null until the first read.
        /// </summary>
        private string hashString;

        public ImportOperationDto(ImportAnalyzerCategories category, DomainModel model, string message)
        {
            Category = category;
            FirstModel = model;
            FirstMessage = message;
            // Messages holds the same single pair as FirstModel and FirstMessage, and SecondModel
            // keeps its default value.
            Messages = new List<Tuple<DomainModel, string>> { new Tuple<DomainModel, string>(model, message) };
        }

        public ImportOperationDto(ImportAnalyzerCategories category, DomainModel firstModel, string firstMessage, DomainModel secondModel, string secondMessage)
        {
            Category = category;
            FirstModel = firstModel;
            FirstMessage = firstMessage;
            SecondModel = secondModel;
            SecondMessage = secondMessage;
            // Messages lists both pairs in constructor order, first then second.
            Messages = new List<Tuple<DomainModel, string>> 
            { 
                new Tuple<DomainModel, string>(firstModel, firstMessage), 
                new Tuple<DomainModel, string>(secondModel, secondMessage), 
            };
        }

        [DataMember]
        public ImportAnalyzerCategories Category { get; private set; }

        [DataMember]
        public string FirstMessage
        {
            get;
            set;
        }

        [DataMember]
        public DomainModel FirstModel { get; set; }

        /// <summary>
        /// Проверяет, есть ли вторая модель.
        /// </summary>
        [IgnoreDataMember]
        public bool HasSecondModel 
        {
            // True unless SecondModel equals DomainModel.None; HashString applies the same test.
            get { return SecondModel != DomainModel.None; }
        }

        /// <summary>
        /// Используется при отображении объекта в запросе.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<Tuple<DomainModel, string>> Messages { get; private set; }

        [DataMember]
        public string SecondMessage { get; set; }

        [DataMember]
        public DomainModel SecondModel { get; set; }

        /// <summary>
        /// Получает единственное строковое значение объекта для сравнения.
        /// </summary>
        protected string HashString
        {
            get
            {
                // Computed on first read and cached, so later changes through the public setters
                // do not alter the key.
                if (string.IsNullOrWhiteSpace(hashString))
                {
                    // Enum values render by name, so the key reads
                    // Category#_#FirstModel#_#FirstMessage, with #_#SecondModel#_#SecondMessage
                    // appended only when a second model is set.
                    var concatString = Category + "#_#" + FirstModel + "#_#" + FirstMessage;
                    if (SecondModel != DomainModel.None)
                    {
                        concatString += "#_#" + SecondModel + "#_#" + SecondMessage;
                    }
                    var hashBytes = GenerateHashCode(concatString);
                    // The 32 digest bytes are decoded as UTF-8 text to give a string key.
                    hashString = Encoding.UTF8.GetString(hashBytes);
                }
                return hashString;
            }
        }

        public override bool Equals(object obj)
        {
            var objectToCompare = obj as ImportOperationDto;
            if (objectToCompare == null)
            {
                return false;
            }

            // Two DTOs are equal when their keys match; any other type, and null, compares
            // unequal.
            return HashString == objectToCompare.HashString;
        }

        public override int GetHashCode()
        {
            // Built from the same key as Equals, so equal objects always hash alike.
            return HashString.GetHashCode();
        }

        private byte[] GenerateHashCode(string input)
        {
            // A new SHA-256 provider is created for each call and disposed by the using block.
            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }
    }
}
