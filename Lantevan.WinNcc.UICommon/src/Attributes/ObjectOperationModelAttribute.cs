/*
 * Class-level attribute that tags a model type with an operation kind, a target object type, an
 * image name and a dialog title read from the assembly's resource strings by key.
 */
using System;
using System.Text;
using Lantevan.WinNcc.UICommon.Enums;

namespace Lantevan.WinNcc.UICommon.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ObjectOperationModelAttribute : Attribute
    {
        public ObjectOperationModelAttribute(string dialogTitleResourceKey = "")
        {
            // An empty key skips the lookup and leaves DialogTitle null; any other key is passed
            // straight to GetString.
            if(dialogTitleResourceKey != string.Empty)
            {
                DialogTitle = Properties.Resources.ResourceManager.GetString(dialogTitleResourceKey);
            }
        }

        public ObjectOperationModelAttribute(string dialogTitleResourceKey, OperationType operationType, Type objectType)
            : this(dialogTitleResourceKey)
        {
            OperationType = operationType;
            ObjectType = objectType;
        }

        public Type ObjectType { get; set; }

        public OperationType OperationType { get; set; }
        public string ImageName { get; set; }
        public string DialogTitle { get; private set; }
    }
}
