/*
 * Indexes shoe models by type and brand: the constructor reads entries through ShoesInfoXml into a
 * nested dictionary keyed first by one of three fixed type names, then by brand, each brand
 * holding a model list. GetListOfBrands and GetListOfModels copy from that dictionary into new
 * lists, returning an empty list and writing a debug log when a key is missing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRABEVEL.CourseResult {
    class ShoesInfo {
        private Dictionary<string, Dictionary<string, List<string>>> ShoesTypeDic = new Dictionary<string, Dictionary<string, List<string>>>();

        public ShoesInfo(string fileInfoPath) {
            Dictionary<string, List<string>> slide = new Dictionary<string, List<string>>();
            ShoesTypeDic.Add("スライド", slide);
            Dictionary<string, List<string>> twist = new Dictionary<string, List<string>>();
            ShoesTypeDic.Add("ツイスト", twist);
            Dictionary<string, List<string>> piston = new Dictionary<string, List<string>>();
            ShoesTypeDic.Add("ピストン", piston);
            ShoesInfoXml xmlInfo = new ShoesInfoXml(fileInfoPath);
            foreach (ShoesDetailXml item in xmlInfo.XML_Info.ListOfShoes) {
                try {
                    // An entry whose ShoesType is not one of the three keys throws
                    // KeyNotFoundException, which is logged before the loop moves on to the next
                    // entry. A brand's list is created the first time the brand appears, so all
                    // models of that brand share one list.
                    if (!ShoesTypeDic[item.ShoesType].ContainsKey(item.Brand)) {
                        ShoesTypeDic[item.ShoesType].Add(item.Brand, new List<string>());
                    }
                    // Models are appended without a duplicate check, so an entry listed twice in
                    // the XML appears twice.
                    ShoesTypeDic[item.ShoesType][item.Brand].Add(item.Model);
                }
                catch (Exception ex) {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
            
        }
        public List<string> GetListOfBrands(string shoesType) {
            List<string> ret = new List<string>();
            try {
                foreach (var item in ShoesTypeDic[shoesType].Keys) {
                    ret.Add(item);
                }
            }
            catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            return ret;
        }
        public List<string> GetListOfModels(string shoesType, string shoesBrand) {
            List<string> ret = new List<string>();
            try {
                // The count test skips the brand lookup for a type with no brands. An unknown
                // brand still throws, and the method returns an empty list.
                if (ShoesTypeDic[shoesType].Count > 0) {
                    foreach (var item in ShoesTypeDic[shoesType][shoesBrand]) {
                        ret.Add(item);
                    }
                }
            }
            catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            return ret;
        }
    }
}
