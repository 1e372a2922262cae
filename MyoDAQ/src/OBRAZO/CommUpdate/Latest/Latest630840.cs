/*
 * Gathers telegram data into staging containers and then publishes it to the public properties in
 * one step. Callers get staging containers from the GetTemp methods, which create them on first
 * use, and fill them. Channel values are merged through SetTempChannelValues. DoneUpdating then
 * copies the staged data into the properties, whose setters call OnNotifyPropertyChanged, and
 * clears the staging so the next round starts empty.
 */
using PELRETO.Flatbuffers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBRAZO.CommUpdate.Latest
{
    public class Latest630840 : IData
    {


        /// <summary>
        /// Staging list for force values. It stays null until GetTempForceValues is called and is
        /// reset to null by DoneUpdating.
        /// </summary>
        List<ForceValueChannelsT> _tempForceValues;
        public ForceValueChannelsT[] ForceValueChannels
        {
            get { return _forceValueChannelsT; }
            set
            {
                _forceValueChannelsT = value;
                OnNotifyPropertyChanged(nameof( ForceValueChannels ));
            }
        } 

        List<ForceRangesT> _tempForceRanges;
        public ForceRangesT[] ForceRanges { 
            get { return _forceRangesT; }
            set
            {
                _forceRangesT = value;
                OnNotifyPropertyChanged(nameof(ForceRanges));
            }
        }

        List<TempTelegramT> _tempTemp;
        public TempTelegramT[] Temp { 
            get { return _temp; }
           set
            {
                _temp = value;
                OnNotifyPropertyChanged(nameof(Temp));
            }
        } 

        ChannelValuesUpdateT _tempChannelValues;
        public ChannelValuesUpdateT ChannelValues { 
           get { return _channelValues; }
             set
            {
                _channelValues = value;
                OnNotifyPropertyChanged(nameof(ChannelValues));
            }
        } 


        ForceValueChannelsT[] _forceValueChannelsT;
        ForceRangesT[] _forceRangesT;
        TempTelegramT[] _temp;
        ChannelValuesUpdateT _channelValues;

        public List<ForceValueChannelsT> GetTempForceValues()
        {
            if (_tempForceValues == null)
            {
                _tempForceValues=  new List<ForceValueChannelsT>();
            }
            return _tempForceValues;
        }

        public List<ForceRangesT> GetTempForceRanges()
        {

            if (_tempForceRanges == null)
            {
                _tempForceRanges = new List<ForceRangesT>();
            }
            return _tempForceRanges;
        }

       public List<TempTelegramT> GetTempTemp()
        {

            if (_tempTemp == null)
            {
                _tempTemp = new List<TempTelegramT>();
            }
            return _tempTemp;
        }

        /// <summary>
        /// The staged update is created with an empty Value list, so SetTempChannelValues can index
        /// into it without null checks.
        /// </summary>
        public ChannelValuesUpdateT GetTempChannelValues()
        {
            if (_tempChannelValues == null)
                {
                _tempChannelValues = new ChannelValuesUpdateT();
                _tempChannelValues.Value = new List<ChannelValuesT>();
            }
            return _tempChannelValues;
        }

        /// <summary>
        /// Merges incoming values into the staged update by ChannelId, placing id N at index N-1.
        /// For example, if one entry is staged and id 3 arrives, two empty ChannelValuesT are
        /// appended and the values go to index 2. A repeated id appends to that channel's values
        /// and doesn't replace them.
        /// </summary>
        public void SetTempChannelValues(ChannelValuesUpdateT value)
        {
            ChannelValuesUpdateT updates = GetTempChannelValues();
            foreach (var chnUpdate in value.Value)
            {
                int channelIndex = (int)chnUpdate.ChannelId - 1;

                while(updates.Value.Count <= channelIndex)
                    updates.Value.Add(new ChannelValuesT());

                // ChannelId 0 gives index -1, so the padding loop above doesn't run and this check
                // skips the entry.
                if(channelIndex >= 0 && channelIndex < updates.Value.Count)
                {
                    if (updates.Value[channelIndex].Values == null)
                        updates.Value[channelIndex].Values = new List<ChannelValueT>();

                    updates.Value[channelIndex].Values.AddRange(chnUpdate.Values);
                }
                   
            }
            _tempChannelValues = updates;
        }

        /// <summary>
        /// Each staged item that exists replaces its property, and properties with nothing staged
        /// keep their last value. The lists are copied with ToArray, but the channel update object
        /// is assigned as it is.
        /// </summary>
        public void DoneUpdating()
        {
            if (_tempTemp != null)
                Temp = _tempTemp.ToArray();
            if (_tempForceValues != null)
                ForceValueChannels = _tempForceValues.ToArray();
            if (_tempForceRanges != null)
                ForceRanges = _tempForceRanges.ToArray();
            if (_tempChannelValues != null)
                ChannelValues = _tempChannelValues;

            // Clearing the staging means the next GetTemp calls return new, empty containers.
            _tempForceValues = null;
            _tempForceRanges = null;
            _tempTemp = null;
            _tempChannelValues = null;
        }

    }

}
