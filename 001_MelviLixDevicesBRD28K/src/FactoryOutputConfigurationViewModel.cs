/*
 * Backs one factory output in the UI: the user picks a speaker model, optionally a second model to
 * pair with it, and a quantity for each, all drawn from factory presets and limited by the
 * amplifier impedance and power given to the constructor. Setting SpeakerModel looks up the preset
 * by header name, chooses its high or low impedance, rebuilds AvailableQuantity and the pairing
 * list, and resets PairWhitModel to "NONE". Setting PairWhitModel repeats the impedance choice for
 * the paired preset and rebuilds PairWhitAvailableQuantity. The properties raise notifications
 * through Caliburn.Micro's PropertyChangedBase, so bound views follow these cascades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.BRD28K
{
    public class FactoryOutputConfigurationViewModel:PropertyChangedBase
    {
        string m_Name;
        string m_SpeakerModel;
        float m_Impedences;
        int m_Quantity;
        string m_PairWhitModel;
        int m_PairWhitQuantity;
        bool m_LevelBalancing;
        bool m_IsEnable;
        /// <summary>
        /// Private copy of the constructor's presets; the SpeakerModel and PairWhitModel lookups
        /// search it by Header.Name.
        /// </summary>
        List<FactoryPresetInfo> m_Presets;
        /// <summary>
        /// Amplifier impedance and power are set once by the constructor and feed the impedance
        /// choice and the quantity limits.
        /// </summary>
        int m_AmplifierImpedance;
        float m_AmplifierPow;

       public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }
       public string SpeakerModel
       {
           get
           {
               return m_SpeakerModel;
           }
           // There is no equality check, so reassigning the same name still enables the row and,
           // when the preset is found, rebuilds the lists and resets the pairing. An unknown name
           // is stored and notified but leaves the lists unchanged.
           set
           {
               m_SpeakerModel = value;
               IsEnable = true;
               var preset = m_Presets.FirstOrDefault(x => x.Header.Name == m_SpeakerModel);
               if(preset!=null)
               {
                   // Pairing candidates are the presets whose Attribute.Type differs from the
                   // chosen one, plus the preset named "NONE", which must exist because its
                   // Header.Name is read in the loop below.
                   var availableForPairWith = m_Presets.FindAll(x => x.Attribute.Type != preset.Attribute.Type);
                   availableForPairWith.Add(m_Presets.Find(x=>x.Header.Name=="NONE"));
                   // PairWhitAvailableQuantity is refilled by the PairWhitModel setter only when
                   // the name assigned below differs from the current one.
                   PairWhitAvailableQuantity.Clear();
                   AvailablePairWhitSpeakers.Clear();
                   foreach (FactoryPresetInfo item in availableForPairWith)
                   {
                       AvailablePairWhitSpeakers.Add(item.Header.Name);
                   }
                   PairWhitModel = AvailablePairWhitSpeakers.FirstOrDefault(x => x == "NONE");
                   // Picks ImpHi when the amplifier power, scaled to the preset's low impedance,
                   // exceeds the preset's Pow; otherwise it picks ImpLow. Example: amplifier power
                   // 400 at impedance 4 with ImpLow 8 gives 400*4/8 = 200, which picks ImpHi for
                   // Pow 150 and ImpLow for Pow 250.
                   if ((m_AmplifierPow * m_AmplifierImpedance) / preset.Attribute.ImpLow > preset.Attribute.Pow)
                        Impedance = preset.Attribute.ImpHi;
                   else Impedance = preset.Attribute.ImpLow;
            
                   AvailableQuantity.Clear();
                   // Offers 1 up to Impedance / m_AmplifierImpedance units, using a float bound:
                   // Impedance 16 with amplifier impedance 4 gives 1..4, 6 with 4 gives only 1,
                   // and any impedance below the amplifier's leaves the list empty.
                   for (int i = 1; i<=Impedance / m_AmplifierImpedance; i++)
                   {
                       AvailableQuantity.Add(i);
                   }
                   // The "NONE" preset overrides the computed values: the only quantity is 0 and
                   // Impedance becomes NaN.
                   if (preset.Header.Name == "NONE")
                   {
                       AvailableQuantity.Clear();
                       AvailableQuantity.Add(0);
                       Impedance = float.NaN;
                   }
                   // Takes the smallest offered quantity, or 0 when the list is empty.
                   Quantity = AvailableQuantity.FirstOrDefault();
               }
               NotifyOfPropertyChange(() => SpeakerModel);
           }
       }
       public float Impedance
       {
           get
           {
               return m_Impedences;
           }
           set
           {
               // NaN never equals itself, so assigning NaN always raises the notification, even
               // when the stored value is already NaN.
               if (m_Impedences != value)
               {
                   m_Impedences = value;
                   NotifyOfPropertyChange(() => Impedance);
               }
           }
       }
       public int Quantity
       {
           get
           {
               return m_Quantity;
           }
           // Raises a notification on every assignment, including an unchanged value;
           // PairWhitQuantity behaves the same way.
           set
           {
               m_Quantity = value;
               NotifyOfPropertyChange(() => Quantity);
           }
       }
       public string PairWhitModel
       {
           get
           {
               return m_PairWhitModel;
           }
           set
           {
               if (m_PairWhitModel != value)
               {
                   m_PairWhitModel = value;
                   var pairWith = m_Presets.FirstOrDefault(x => x.Header.Name == m_PairWhitModel);
                   if(pairWith!=null)
                   {
                       int impedanceToUse = 0;
                       
                       // Applies the same high/low impedance rule as SpeakerModel to the paired
                       // preset.
                       if ((m_AmplifierPow * m_AmplifierImpedance) / pairWith.Attribute.ImpLow > pairWith.Attribute.Pow)
                           impedanceToUse = pairWith.Attribute.ImpHi;
                       else impedanceToUse = pairWith.Attribute.ImpLow;
                       PairWhitAvailableQuantity.Clear();
                       // Unlike the SpeakerModel path, both operands here are int, so the bound
                       // truncates: 12 / 8 gives 1.
                       for (int i = 1; i <= impedanceToUse / m_AmplifierImpedance; i++)
                       {
                           PairWhitAvailableQuantity.Add(i);
                       }
                       PairWhitQuantity = PairWhitAvailableQuantity.FirstOrDefault();
                       // The quantity chosen just above is replaced for "NONE" by a list holding
                       // only 0.
                       if (pairWith.Header.Name == "NONE")
                       {
                           PairWhitAvailableQuantity.Clear();
                           PairWhitAvailableQuantity.Add(0);
                           PairWhitQuantity = PairWhitAvailableQuantity.FirstOrDefault();  
                       }
                   }
                   NotifyOfPropertyChange(() => PairWhitModel);
               }
           }
       } 
       public int PairWhitQuantity
       {
           get
           {
               return m_PairWhitQuantity;
           }
           set
           {
               m_PairWhitQuantity = value;
               NotifyOfPropertyChange(() => PairWhitQuantity);
           }
       }
       public bool LevelBalancing
       {
           get
           {
               return m_LevelBalancing;
           }
           set
           {
               if (m_LevelBalancing != value)
               {
                   m_LevelBalancing = value;
                   NotifyOfPropertyChange(() => LevelBalancing);
               }
           }
       }
       public bool IsEnable
       {
           get
           {
               return m_IsEnable;
           }
           set
           {
               if (m_IsEnable != value)
               {
                   m_IsEnable = value;
                   NotifyOfPropertyChange(() => IsEnable);
               }
           }
       }

       /// <summary>
       /// The constructor creates this empty, and no member in this class adds to it.
       /// </summary>
       public BindableCollection<string>AvailableSpeakers
       {
           get;
           private set;
       }

       public BindableCollection<string>AvailablePairWhitSpeakers
       {
           get;
           private set;
       }
        public BindableCollection<int>AvailableQuantity
       {
           get;
           private set;
       }
       public BindableCollection<int> PairWhitAvailableQuantity
       {
           get;
           private set;
       }

        public FactoryOutputConfigurationViewModel(IEnumerable<FactoryPresetInfo> presets, int amplifierImpedance, float amplifierPow)
       {
           AvailableSpeakers = new BindableCollection<string>();
           AvailablePairWhitSpeakers = new BindableCollection<string>();
           AvailableQuantity = new BindableCollection<int>();
           PairWhitAvailableQuantity = new BindableCollection<int>();
           // The List copy detaches lookups from later changes to the source sequence; a null
           // presets argument makes the List constructor throw.
           m_Presets = new List<FactoryPresetInfo>(presets);
           m_AmplifierImpedance = amplifierImpedance;
           m_AmplifierPow = amplifierPow;
        }

    }
}
