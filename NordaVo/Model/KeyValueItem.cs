/*
 * A key-value pair whose Value calls OnPropertyChanged when set. Key and IsLink are plain.
 */
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class KeyValueItem : BaseModel
    {
        public string Key { get; set; }
        private string keyValue;
        public string Value {
            get
            {
                return keyValue;
            }
            set
            {
                keyValue = value;
                OnPropertyChanged("Value");
            } 
        }
        public bool IsLink { get; set; }
    }
}
