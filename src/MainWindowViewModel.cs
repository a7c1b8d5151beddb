/*
 * Drives a WPF window that encrypts or decrypts a list of files through the native
 * GALVOTIXEncrypt.dll functions declared below. The constructor loads JSON settings from the
 * user's roaming AppData folder and fills every label through translated text keys. Dialogs and
 * drag and drop feed AddToFileList, which pairs each accepted source file with a target path built
 * from the mode, the extensions and the optional target folder. StartEncoding runs Worker_DoWork
 * on a BackgroundWorker, which steps through the list and passes each pair to EncodeInputIsOk and
 * then EncryptFile or DecryptFile. Those methods talk only through the shared fields
 * _fileToEncode, _targetFileName, _state and _error, which DoWork turns into each row's status and
 * a log file. Settings are written back only when SaveGalvotixAppSettings is called from outside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GALVOTIX.App.Wpf.Encoding.Annotations;
using Microsoft.Win32;
using Newtonsoft.Json;
using MessageBox = System.Windows.Forms.MessageBox;


namespace GALVOTIX.App.Wpf.Encoding
{
  /// <summary>
  /// View model bound by the main window: it exposes translated captions, the file list, progress
  /// state and commands, and raises PropertyChanged so the bindings refresh.
  /// </summary>
  public class MainWindowViewModel : INotifyPropertyChanged
  {
    #region Members

    /// <summary>
    /// Collection holds settings
    /// </summary>
    private Settings _settings = new Settings();

    /// <summary>
    /// List of languages
    /// </summary>
    private ObservableCollection<string> _listOfLanguages;

    /// <summary>
    /// List of files to encode
    /// </summary>
    private ObservableCollection<NcEncodingDataSet> _listOfSelectedFiles;

    /// <summary>
    /// List of files to encode
    /// </summary>
    private ObservableCollection<NcEncodingDataSet> _listOfFilesToEncode;

    /// <summary>
    /// Log Data
    /// </summary>
    private List<string> _logdata;

    /// <summary>
    /// Background worker
    /// </summary>
    private BackgroundWorker _worker;

    /// <summary>
    /// Mode
    /// </summary>
    private EncodingModes _encodingMode;

    /// <summary>
    /// State
    /// </summary>
    private States _state;

    /// <summary>
    /// Progress bar visibility
    /// </summary>
    private Visibility _progressVisibility = Visibility.Hidden;

    /// <summary>
    /// App path
    /// </summary>
    private string _applicationPath;

    /// <summary>
    /// Last Language
    /// </summary>
    private string _selectedLanguage;

    /// <summary>
    /// W indow title
    /// </summary>
    private string _applicationTitle;

    /// <summary>
    /// Password
    /// </summary>
    private string _labelPassword;

    /// <summary>
    /// Label file extension encode
    /// </summary>
    private string _labelFileextensionEncrypt;

    /// <summary>
    /// Label file extension decode
    /// </summary>
    private string _labelFileextensionDecrypt;
    
    /// <summary>
    /// Target folder
    /// </summary>
    private string _labelGetTargetFolder;

    /// <summary>
    /// Get dll version
    /// </summary>
    private string _buttonGetDllVersion;

    /// <summary>
    /// Delete list
    /// </summary>
    private string _buttonDeleteList;

    /// <summary>
    /// Open path
    /// </summary>
    private string _buttonOpenLogPath;

    /// <summary>
    /// Delete files
    /// </summary>
    private string _buttonDeleteSelected;

    /// <summary>
    /// Label add folder
    /// </summary>
    private string _buttonAddFolder;

    /// <summary>
    /// Button add file
    /// </summary>
    private string _buttonAddFile;

    /// <summary>
    /// Start encoding
    /// </summary>
    private string _buttonStartEncoding;

    /// <summary>
    /// Label get target folder
    /// </summary>
    private string _buttonGetTargetFolder;

    /// <summary>
    /// Radio button decrypt
    /// </summary>
    private string _radiobuttonDecrypt;

    /// <summary>
    /// Radio button encrypt
    /// </summary>
    private string _radiobuttonEncrypt;

    /// <summary>
    /// File extension to encode
    /// </summary>
    private string _fileExtensionEncrypt;

    /// <summary>
    /// File extension to decode
    /// </summary>
    private string _fileExtensionDecrypt;

    /// <summary>
    /// File to start encoding
    /// </summary>
    private string _fileToEncode;

    /// <summary>
    /// Target filename
    /// </summary>
    private string _targetFileName;

    /// <summary>
    /// Password
    /// </summary>
    private string _password;

    /// <summary>
    /// Last folder path
    /// </summary>
    private string _lastFolderPath;

    /// <summary>
    /// SolneTra app path
    /// </summary>
    private string _galvotixAppSettingFile;

    /// <summary>
    /// Target path
    /// </summary>
    private string _targetPath;

    /// <summary>
    /// Checkbox label to use target path
    /// </summary>
    private string _checkboxUseTargetPath;

    /// <summary>
    /// General galvotix encrypt version
    /// </summary>
    private string _galvotixEncryptVersion;

    /// <summary>
    /// GALVOTIX app version
    /// </summary>
    private string _applicationVersion;

    /// <summary>
    /// Main app version label
    /// </summary>
    private string _labelApplicationVersion;

    /// <summary>
    /// Header source file
    /// </summary>
    private string _headerSourceFile;

    /// <summary>
    /// Header target file
    /// </summary>
    private string _headerTargetFile;

    /// <summary>
    /// Header state text
    /// </summary>
    private string _headerState;

    /// <summary>
    /// Header link text
    /// </summary>
    private string _headerLink;

    /// <summary>
    /// Actual progress
    /// </summary>
    private int _currentProgress;

    /// <summary>
    /// Is command executable
    /// </summary>
    private bool _canExecute;

    /// <summary>
    /// Overwrite all files
    /// </summary>
    private bool _isOverwriteAllFiles;

    /// <summary>
    /// Is error in encoding process
    /// </summary>
    private bool _error;

    /// <summary>
    /// Use target path
    /// </summary>
    private bool _useTargetPath;

    /// <summary>
    /// Start is allowed to use
    /// </summary>
    private bool _isStartAllowed;

    /// <summary>
    /// Main window is enabled
    /// </summary>
    private bool _mainWindowIsEnabled = true;

    /// <summary>
    /// Command to add file
    /// </summary>
    private ICommand _commandAddFile;

    /// <summary>
    /// Command to add folder
    /// </summary>
    private ICommand _commandAddFolder;

    /// <summary>
    /// Command delete selected
    /// </summary>
    private ICommand _commandDeleteSelected;
    /// <summary>
    /// Command that opens the log folder; it is created on the first read of CommandOpenLogPath and
    /// reused after that.
    /// </summary>
    private ICommand _commandOpenLogPath;

    /// <summary>
    /// Delete list with files to start encoding
    /// </summary>
    private ICommand _commandDeleteListOfFiles;

    /// <summary>
    /// Command to start encoding
    /// </summary>
    private ICommand _commandStartEncoding;

    /// <summary>
    /// Command get target folder
    /// </summary>
    private ICommand _commandGetTargetFolder;

    #endregion

    #region Get Access over dll import

    /// <summary>
    /// Start encodin over dll
    /// </summary>
    /// <param name="pIn"></param>
    /// <param name="pOut"></param>
    /// <param name="encryptionKey"></param>
    /// <param name="errValue"></param>
    /// <returns></returns>
    [DllImport("GALVOTIXEncrypt.dll", EntryPoint = "encode_cnc_file")]
    public static extern int encode_cnc_file(string pIn, string pOut, string encryptionKey, sbyte[] errValue);

    /// <summary>
    /// Start decoding file
    /// </summary>
    /// <param name="pDest"></param>
    /// <param name="pName"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <param name="encryptionKey"></param>
    /// <param name="errValue"></param>
    /// <returns></returns>
    [DllImport("GALVOTIXEncrypt.dll", EntryPoint = "decode_cnc_file")]
    public static extern int decode_cnc_file(byte[] pDest, string pName, int offset, int length,
      string encryptionKey, byte[] errValue);

    /// <summary>
    /// Get dll version
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    [DllImport("GALVOTIXEncrypt.dll", EntryPoint = "get_version")]
    public static extern bool get_version(byte[] buffer);

    /// <summary>
    /// Decode line
    /// </summary>
    /// <param name="bufferIn"></param>
    /// <param name="bufferOut"></param>
    /// <param name="encryptionKey"></param>
    /// <returns></returns>
    [DllImport("GALVOTIXEncrypt.dll", EntryPoint = "decode_line")]
    public static extern int decode_line(byte[] bufferIn, byte[] bufferOut, string encryptionKey);

    #endregion

    /// <summary>
    /// Builds the worker, restores the settings and defaults, fills the language list and
    /// collections, and ends the process if any of three required files is missing next to the
    /// application. The order matters, because several property setters below run side effects
    /// through OnPropertyChanged.
    /// </summary>
    public MainWindowViewModel()
    {
      // Progress reporting feeds the progress bar through Worker_ProgressChanged. Cancellation
      // support is needed because Worker_DoWork calls CancelAsync on itself when it finishes.
      _worker = new BackgroundWorker
      {
        WorkerReportsProgress = true,
        WorkerSupportsCancellation = true
      };

      // DoWork runs the whole encode or decode pass on a pool thread, and ProgressChanged brings
      // each percentage back to CurrentProgress.
      _worker.DoWork += Worker_DoWork;
      _worker.ProgressChanged += Worker_ProgressChanged;
      _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

      _applicationPath = AppDomain.CurrentDomain.BaseDirectory;

      JsonConnection.Path = Statics.ApplicationPath;
      JsonConnection.UserPath = Statics.ApplicationPath;

      // The settings live in a fixed subfolder of the roaming AppData folder, not next to the
      // executable, so each user keeps their own language, folders and extensions.
      _galvotixAppSettingFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GALVOTIX\\SolneTra\\Settings.json");

      // Creating the folder here lets SaveGalvotixAppSettings write the file later without
      // checking the folder again.
      if (!Directory.Exists(Path.GetDirectoryName(_galvotixAppSettingFile)))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(_galvotixAppSettingFile));
      }

      // When the file is missing, _settings keeps the default Settings instance created at the
      // field declaration, and the defaults below are filled into it.
      if (File.Exists(_galvotixAppSettingFile))
      {
        LoadGalvotixAppSettings();
      }

      _logdata = new List<string>();

      // Assigning through the property rather than the field runs OnPropertyChanged, which
      // translates every caption. At this point ListOfFilesToEncode is still null, so the setter
      // skips clearing the list.
      if (!string.IsNullOrEmpty(_settings.LastLanguage))
      {
        SelectedLanguage = _settings.LastLanguage;
      }
      else
      {
        // English is the fallback language. It is also written back into the settings so that the
        // next save stores it.
        SelectedLanguage = "English";
        _settings.LastLanguage = SelectedLanguage;
      }

      // The stored folder and target path go straight into the fields. This skips the TargetPath
      // setter, which would replace a missing folder with "C:\" and rewrite the target paths of
      // the rows.
      if (!string.IsNullOrEmpty(_settings.LastFolderPath))
      {
        _lastFolderPath = _settings.LastFolderPath;
      }

      if (!string.IsNullOrEmpty(_settings.TargetPath))
      {
        _targetPath = _settings.TargetPath;
      }

      // The field is set directly so that UseTargetPath's setter does not rewrite the rows or
      // re-check the start button before the collections exist.
      _useTargetPath = _settings.UseTargetPath;

      // The extensions go through their properties, so OnPropertyChanged copies them into the
      // settings and calls CheckStartButton. That check skips the file count while the list is
      // still null.
      if (!string.IsNullOrEmpty(_settings.LastFileExtensionEncrypt))
      {
        FileExtensionEncrypt = _settings.LastFileExtensionEncrypt;
      }
      else
      {
        // Default target extension for encryption, used when no extension was stored.
        FileExtensionEncrypt = "ecy";
        _settings.LastFileExtensionEncrypt = FileExtensionEncrypt;
      }

      if (!string.IsNullOrEmpty(_settings.LastFileExtensionDecrypt))
      {
        FileExtensionDecrypt = _settings.LastFileExtensionDecrypt;
      }
      else
      {
        // Default target extension for decryption. In encrypt mode it is also the source extension
        // that AddToFileList accepts.
        FileExtensionDecrypt = "nc";
        _settings.LastFileExtensionDecrypt = FileExtensionDecrypt;
      }

      // Display names offered in the language selector. SelectedLanguage takes one of these values
      // and passes it on to Statics.Language.
      ListOfLanguages = new ObservableCollection<string>
      {
        "German",
        "English",
        "Russian",
        "Italian",
        "Spanish",
        "French",
        "Japanese",
        "Chinese",
      };

      // The collections are created only after the property assignments above. Before this point,
      // the null checks in SelectedLanguage and CheckStartButton stop those setters from touching
      // a list.
      ListOfSelectedFiles = new ObservableCollection<NcEncodingDataSet>();
      ListOfFilesToEncode = new ObservableCollection<NcEncodingDataSet>();

      // Must be set before any command property is read, because each command copies this value
      // when it is first created.
      _canExecute = true;

      // The translation file is checked by a direct file test with an untranslated message, since
      // without it there is nothing to translate the message with.
      if (!File.Exists(Statics.ApplicationPath + "Words.Json"))
      {
        System.Windows.Forms.MessageBox.Show("Translation file Words.Json is missing. It is not possible to start the program");
        // Environment.Exit ends the process at once, from inside the constructor, before the
        // window is shown.
        Environment.Exit(0);
      }

      // The two DLL checks use translated messages. These are only reached after the translation
      // file has been found.
      if (!File.Exists(Statics.ApplicationPath + "Newtonsoft.Json.dll"))
      {
        System.Windows.Forms.MessageBox.Show(ExtensionMethods.Translated("messagemissingjsondll"));
        Environment.Exit(0);
      }

      if (!File.Exists(Statics.ApplicationPath + "GALVOTIXEncrypt.dll"))
      {
        System.Windows.Forms.MessageBox.Show(ExtensionMethods.Translated("messagemissingencodedll"));
        Environment.Exit(0);
      }
    }

    #region Properties

    /// <summary>
    /// Set only by CheckStartButton. The view can bind the start button's enabled state to it.
    /// </summary>
    public bool IsStartAllowed
    {
      get => _isStartAllowed;
      set
      {
        _isStartAllowed = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<NcEncodingDataSet> ListOfSelectedFiles
    {
      get => _listOfSelectedFiles;
      set
      {
        _listOfSelectedFiles = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<NcEncodingDataSet> ListOfFilesToEncode
    {
      get => _listOfFilesToEncode;
      set
      {
        _listOfFilesToEncode = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<string> ListOfLanguages
    {
      get => _listOfLanguages;
      set
      {
        _listOfLanguages = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Choosing a language clears the file list and re-checks the start button before notifying.
    /// OnPropertyChanged then retranslates every caption.
    /// </summary>
    public string SelectedLanguage
    {
      get => _selectedLanguage;
      set
      {
        _selectedLanguage = value;

        // The list is still null while the constructor sets the first language, so this branch
        // only runs for later changes.
        if (ListOfFilesToEncode != null)
        {
          ListOfFilesToEncode.Clear();
          CheckStartButton();
        }

        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Each change of the password re-runs CheckStartButton through OnPropertyChanged, so the start
    /// button follows the typed text.
    /// </summary>
    public string Password
    {
      get => _password;
      set
      {
        _password = value;
        OnPropertyChanged();
      }
    }

    public string FileExtensionEncrypt
    {
      get
      {
        if (_fileExtensionEncrypt == null)
        {
          _fileExtensionEncrypt = FileExtensionEncrypt;
        }
        return _fileExtensionEncrypt;
      }
      set
      {
        _fileExtensionEncrypt = value;
        OnPropertyChanged();
      }
    }

    public string FileExtensionDecrypt
    {
      get
      {
        if (_fileExtensionDecrypt == null)
        {
          _fileExtensionDecrypt = FileExtensionDecrypt;
        }
        return _fileExtensionDecrypt;
      }
      set
      {
        _fileExtensionDecrypt = value;
        OnPropertyChanged();
      }
    }
    
    /// <summary>
    /// The getter never returns an empty value. When the stored folder is empty or no longer
    /// exists, it falls back to "C:\" and announces the change.
    /// </summary>
    public string TargetPath
    {
      get
      {
        if (string.IsNullOrEmpty(_targetPath) || !Directory.Exists(_targetPath))
        {
          _targetPath = "C:\\";
          OnPropertyChanged();
        }
        return _targetPath;
      }
      set
      {
        // A folder that does not exist is replaced with "C:\" instead of being rejected. The
        // chosen value is then stored in the settings and applied to every row.
        if (!Directory.Exists(value))
        {
          value = "C:\\";
        }

        _targetPath = value;
        _settings.TargetPath = _targetPath;

        // The rows are rewritten before notification, so each target already points at the new
        // folder when the view refreshes.
        ActualizeTargetPathInDataGrid();

        OnPropertyChanged();
      }
    }

    public string ApplicationTitle
    {
      get => _applicationTitle;
      set
      {
        _applicationTitle = value;
        OnPropertyChanged();
      }
    }

    

    public bool MainWindowIsEnabled
    {
      get => _mainWindowIsEnabled;
      set
      {
        _mainWindowIsEnabled = value;
        OnPropertyChanged();
      }
    }

    public string LabelPassword
    {
      get => _labelPassword;
      set
      {
        _labelPassword = value;
        OnPropertyChanged();
      }
    }

    public string LabelFileextensionEncrypt
    {
      get => _labelFileextensionEncrypt;
      set
      {
        _labelFileextensionEncrypt = value;
        OnPropertyChanged();
      }
    }

    public string LabelFileextensionDecrypt
    {
      get => _labelFileextensionDecrypt;
      set
      {
        _labelFileextensionDecrypt = value;
        OnPropertyChanged();
      }
    }

    public string LabelGetTargetPath
    {
      get => _labelGetTargetFolder;
      set
      {
        _labelGetTargetFolder = value;
        OnPropertyChanged();
      }
    }
    
    public string ButtonDeleteList
    {
      get => _buttonDeleteList;
      set
      {
        _buttonDeleteList = value;
        OnPropertyChanged();
      }
    }

    public string ButtonOpenLogPath
    {
      get => _buttonOpenLogPath;
      set
      {
        _buttonOpenLogPath = value;
        OnPropertyChanged();
      }
    }

    public string HeaderSourceFile
    {
      get => _headerSourceFile;
      set
      {
        _headerSourceFile = value;
        OnPropertyChanged();
      }
    }

    public string HeaderTargetFile
    {
      get => _headerTargetFile;
      set
      {
        _headerTargetFile = value;
        OnPropertyChanged();
      }
    }

    public string HeaderState
    {
      get => _headerState;
      set
      {
        _headerState = value;
        OnPropertyChanged();
      }
    }

    public string HeaderLink
    {
      get => _headerLink;
      set
      {
        _headerLink = value;
        OnPropertyChanged();
      }
    }

    public string ButtonDeleteSelected
    {
      get => _buttonDeleteSelected;
      set
      {
        _buttonDeleteSelected = value;
        OnPropertyChanged();
      }
    }

    public string ButtonAddFolder
    {
      get => _buttonAddFolder;
      set
      {
        _buttonAddFolder = value;
        OnPropertyChanged();
      }
    }

    public string ButtonAddFile
    {
      get => _buttonAddFile;
      set
      {
        _buttonAddFile = value;
        OnPropertyChanged();
      }
    }

    public string ButtonStartEncoding
    {
      get => _buttonStartEncoding;
      set
      {
        _buttonStartEncoding = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Calls the native get_version on every read and raises no change notification, so the text is
    /// only as fresh as the last time the binding read it.
    /// </summary>
    public string GALVOTIXEncryptVersion
    {
      get => _galvotixEncryptVersion = GetDllVersion();
    }

    public string ApplicationVersion
    {
      // The version is shown as Major.Minor. Build and Revision are not shown.
      get => _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.Major + "." +
                                   Assembly.GetExecutingAssembly().GetName().Version.Minor;
    }

    /// <summary>
    /// The getter ignores the stored field and always builds the text from the current window
    /// title. OnPropertyChanged sets it again whenever ApplicationTitle changes.
    /// </summary>
    public string LabelApplicationVersion
    {
      get => _labelApplicationVersion = _applicationTitle + " Version:";
      set
      {
        _labelApplicationVersion = value;
        OnPropertyChanged();
      }
    }

    public string ButtonGetTargetPath
    {
      get => _buttonGetTargetFolder;
      set
      {
        _buttonGetTargetFolder = value;
        OnPropertyChanged();
      }
    }

    public string ButtonGetDllVersion
    {
      get => _buttonGetDllVersion;
      set
      {
        _buttonGetDllVersion = value;
        OnPropertyChanged();
      }
    }

    public string RadiobuttonEncrypt
    {
      get => _radiobuttonEncrypt;
      set
      {
        _radiobuttonEncrypt = value;
        OnPropertyChanged();
      }
    }

    public string RadiobuttonDecrypt
    {
      get => _radiobuttonDecrypt;
      set
      {
        _radiobuttonDecrypt = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Switching between the target folder and each source file's own folder is stored in the
    /// settings, applied to every existing row, and then re-checked for the start button.
    /// </summary>
    public bool UseTargetPath
    {
      get => _useTargetPath;
      set
      {
        _useTargetPath = value;
        _settings.UseTargetPath = value;

        ActualizeTargetPathInDataGrid();
        CheckStartButton();
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Start is allowed only when every condition passes. If the target folder is in use, a folder
    /// must be set. The password and both extensions must be non-empty, and the list must hold at
    /// least one file. The count test is skipped while the list is still null.
    /// </summary>
    private void CheckStartButton()
    {
      var isInputValid = true;

      // This check stands apart from the else-if chain below, so a missing target folder blocks
      // the start even when all the other inputs are fine.
      if (_useTargetPath && string.IsNullOrEmpty(_targetPath))
      {
        isInputValid = false;
      }

      // The chain stops at the first empty value, and any single failure is enough to block the
      // start.
      if (string.IsNullOrEmpty(_password))
      {
        isInputValid = false;
      }
      else if (string.IsNullOrEmpty(_fileExtensionDecrypt))
      {
        isInputValid = false;
      }
      else if (string.IsNullOrEmpty(_fileExtensionEncrypt))
      {
        isInputValid = false;
      }
      else if (_listOfFilesToEncode != null && _listOfFilesToEncode.Count <= 0)
      {
        isInputValid = false;
      }

      if (isInputValid)
      {
        IsStartAllowed = true;
      }
      else
      {
        IsStartAllowed = false;
      }
    }

    /// <summary>
    /// Moves each row's target to another folder and keeps the target's file name and extension.
    /// For example, with the target folder "E:\out" in use, a target of "D:\src\part.ecy" becomes
    /// "E:\out\part.ecy". With the folder not in use, it goes back to the directory of the row's
    /// source file.
    /// </summary>
    private void ActualizeTargetPathInDataGrid()
    {
      foreach (var ncEncodingDataSet in ListOfFilesToEncode)
      {
        if (_useTargetPath)
        {
          if (string.IsNullOrEmpty(TargetPath))
          {
            GetTargetFolder();
          }

          // The file name is taken from the current target, not the source, so the target
          // extension set by AddToFileList is kept.
          ncEncodingDataSet.NcTargetFile = TargetPath + "\\" + Path.GetFileName(ncEncodingDataSet.NcTargetFile);
        }
        else
        {
          // When the target folder is off, the target returns to the directory that holds the
          // source file.
          ncEncodingDataSet.NcTargetFile = Path.GetDirectoryName(ncEncodingDataSet.NcSourceFile) + "\\" + Path.GetFileName(ncEncodingDataSet.NcTargetFile);
        }
      }
    }

    /// <summary>
    /// Shown when StartEncoding begins and hidden again at the end of a full pass in Worker_DoWork.
    /// </summary>
    public Visibility ProgressVisibility
    {
      get => _progressVisibility;
      set
      {
        _progressVisibility = value;
        OnPropertyChanged();
      }
    }

    public int CurrentProgress
    {
      get => _currentProgress;
      set
      {
        _currentProgress = value;
        OnPropertyChanged();
      }
    }

    public string CheckboxUseTargetPath
    {
      get => _checkboxUseTargetPath;
      set
      {
        _checkboxUseTargetPath = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Changing the mode clears the list through OnPropertyChanged, because each row's target
    /// extension and accepted source extension depend on the mode.
    /// </summary>
    public EncodingModes EncodingMode
    {
      get => _encodingMode;
      set
      {
        _encodingMode = value;
        OnPropertyChanged();
      }
    }

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged first and then runs the side effects tied to particular properties.
    /// Several of these set other properties, which enter this method again with their own names.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

      switch (propertyName)
      {
        case "ApplicationTitle":
          // Keeps the version label in step with the translated window title.
          LabelApplicationVersion = ApplicationTitle + " Version:";
          break;
        case "SelectedLanguage":
          // The language is stored in Statics and in the settings before any of the Translated
          // calls below run.
          Statics.Language = SelectedLanguage;
          _settings.LastLanguage = SelectedLanguage;
          ApplicationTitle = ExtensionMethods.Translated("windowtitle");

          // Every caption is refreshed here, so adding a new caption means adding its key to this
          // list as well. The labels get a trailing colon and the buttons do not, except for the
          // target folder button.
          LabelPassword = ExtensionMethods.Translated("password") + ":";
          LabelFileextensionEncrypt = ExtensionMethods.Translated("fileextensionencrypt") + ":";
          LabelFileextensionDecrypt = ExtensionMethods.Translated("fileextensiondecrypt") + ":";
          LabelGetTargetPath = ExtensionMethods.Translated("gettargetpath") + ":";

          ButtonGetDllVersion = ExtensionMethods.Translated("getdllversion");
          ButtonStartEncoding = ExtensionMethods.Translated("startencoding");
          ButtonAddFile = ExtensionMethods.Translated("addfile");
          ButtonAddFolder = ExtensionMethods.Translated("addfolder");
          ButtonDeleteSelected = ExtensionMethods.Translated("deleteselected");
          ButtonDeleteList = ExtensionMethods.Translated("deletelistoffiles");
          ButtonOpenLogPath = ExtensionMethods.Translated("openlogpath");
          ButtonGetTargetPath = ExtensionMethods.Translated("gettargetpath") + ":";
          RadiobuttonEncrypt = ExtensionMethods.Translated("encrypt");
          RadiobuttonDecrypt = ExtensionMethods.Translated("decrypt");
          CheckboxUseTargetPath = ExtensionMethods.Translated("usetargetpath");

          HeaderLink = ExtensionMethods.Translated("link");
          HeaderSourceFile = ExtensionMethods.Translated("sourcefile");
          HeaderTargetFile = ExtensionMethods.Translated("targetfile");
          HeaderState = ExtensionMethods.Translated("state");
          break;
        case "EncodingMode":
          // Existing rows were built for the old mode's extensions, so they are dropped rather
          // than kept with wrong targets.
          ListOfFilesToEncode.Clear();
          CheckStartButton();
          break;
        case "FileExtensionEncrypt":
          // Each extension change is copied into the settings, so the next save keeps it.
          _settings.LastFileExtensionEncrypt = FileExtensionEncrypt;
          CheckStartButton();
          break;
        case "FileExtensionDecrypt":
          _settings.LastFileExtensionDecrypt = FileExtensionDecrypt;
          CheckStartButton();
          break;
        case "Password":
          CheckStartButton();
          break;
        case "TargetPath":
          CheckStartButton();
          break;
        case "ListOfFilesToEncode":
          CheckStartButton();
          break;
      }
    }

    #region Commands

    /// <summary>
    /// Command add file
    /// </summary>
    public ICommand CommandAddFile
    {
      // Each command is built once, on first read, and cached. It receives the current _canExecute
      // value at that moment, which the constructor has already set to true.
      get => _commandAddFile ?? (_commandAddFile = new CommandHandler(AddFile, _canExecute));
    }

    /// <summary>
    /// Command add folder
    /// </summary>
    public ICommand CommandAddFolder
    {
      get => _commandAddFolder ?? (_commandAddFolder = new CommandHandler(AddFolder, _canExecute));
    }

    /// <summary>
    /// Command delete selected
    /// </summary>
    public ICommand CommandDeleteSelected
    {
      get => _commandDeleteSelected ?? (_commandDeleteSelected = new CommandHandler(DeleteSelected, _canExecute));
    }

    /// <summary>
    /// Command open log path
    /// </summary>
    public ICommand CommandOpenLogPath
    {
      get => _commandOpenLogPath ?? (_commandOpenLogPath = new CommandHandler(OpenLogPath, _canExecute));
    }

    /// <summary>
    /// Command delete list of files
    /// </summary>
    public ICommand CommandDeleteListOfFiles
    {
      get => _commandDeleteListOfFiles ?? (_commandDeleteListOfFiles = new CommandHandler(DeleteListOfFilesToEncode, _canExecute));
    }

    /// <summary>
    /// Command start encoding
    /// </summary>
    public ICommand CommandStartEncoding
    {
      get => _commandStartEncoding ?? (_commandStartEncoding = new CommandHandler(StartEncoding, _canExecute));
    }

    /// <summary>
    /// Command target folder chooser
    /// </summary>
    public ICommand CommandGetTargetFolder
    {
      get => _commandGetTargetFolder ?? (_commandGetTargetFolder = new CommandHandler(GetTargetFolder, _canExecute));
    }

    #endregion
    
    /// <summary>
    /// Get target folder 
    /// </summary>
    private void GetTargetFolder()
    {
      // Lets the user pick the folder used for targets. The dialog opens at the last folder used,
      // when there is one.
      var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      
      if (!string.IsNullOrEmpty(_lastFolderPath))
      {
        folderBrowserDialog.SelectedPath = _lastFolderPath;
      }

      // When the dialog is cancelled, the settings, the last folder and the target path all stay
      // as they were.
      if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        return;
      }

      _settings.LastFolderPath = folderBrowserDialog.SelectedPath;
      _lastFolderPath = folderBrowserDialog.SelectedPath;
      // Assigning through the property validates the folder and rewrites the targets of all rows.
      TargetPath = folderBrowserDialog.SelectedPath;
    }

    /// <summary>
    /// Open path with the log files
    /// </summary>
    private void OpenLogPath()
    {
      // The log folder comes only from the settings file. When the folder is set but missing it is
      // created first, so Process.Start has a real folder to open.
      if (!string.IsNullOrEmpty(_settings.LogPath))
      {
        if (!Directory.Exists(_settings.LogPath))
        {
          Directory.CreateDirectory(_settings.LogPath);
        }

        System.Diagnostics.Process.Start(_settings.LogPath);
      }
      else
      {
        MessageBox.Show(ExtensionMethods.Translated("messagelogpathisnullorempty"));
      }
    }

    /// <summary>
    /// Load application settings
    /// </summary>
    private void LoadGalvotixAppSettings()
    {
      // Replaces the default settings instance with the one read from the JSON file. Any read or
      // parse exception is not caught here and propagates to the constructor.
      var json = File.ReadAllText(_galvotixAppSettingFile);
      _settings = JsonConvert.DeserializeObject<Settings>(json);
    }

    /// <summary>
    /// Get dll version
    /// </summary>
    /// <returns></returns>
    private string GetDllVersion()
    {
      // Empties ListOfSelectedFiles before querying the library.
      ListOfSelectedFiles.Clear();
      // The native function writes a version text into this 256-byte buffer.
      var buffer = new byte[256];

      try
      {
        if (get_version(buffer))
        {
          // Decodes the whole buffer as ASCII and removes every NUL character, so only the version
          // text is left, without the zero padding.
          return new ASCIIEncoding().GetString(buffer).Substring(0, buffer.Length).Replace("\0", "");
        }
        else
        {
          return ExtensionMethods.Translated("messagecouldnotgetdllversion");
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        return ExtensionMethods.Translated("messagecouldnotgetdllversion");
      }
    }

    /// <summary>
    /// Delete list of files to encode
    /// </summary>
    private void DeleteListOfFilesToEncode()
    {
      // Empties both the list and the selection, then disables the start button, because the list
      // is now empty.
      ListOfFilesToEncode.Clear();
      ListOfSelectedFiles.Clear();

      CheckStartButton();
    }

    /// <summary>
    /// delete selected items from list
    /// </summary>
    private void DeleteSelected()
    {
      // i stays 0: each removal shrinks ListOfSelectedFiles through the grid's SelectionChanged.
      for (int i = 0; i < ListOfSelectedFiles.Count;)
      {
        ListOfFilesToEncode.Remove(ListOfSelectedFiles[i]);
      }

      // Clears any selection left over once every selected row has been removed.
      ListOfSelectedFiles.Clear();

      CheckStartButton();
    }

    /// <summary>
    /// Add folder to encode
    /// </summary>
    private void AddFolder()
    {
      // Adds every file found directly in the chosen folder. Directory.EnumerateFiles with no
      // search option does not look into subfolders, and AddToFileList drops files whose extension
      // does not match the mode.
      var openFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
      
      if (!string.IsNullOrEmpty(_lastFolderPath))
      {
        openFolderDialog.SelectedPath = _lastFolderPath;
      }

      if (openFolderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        return;
      }

      var files = Directory.EnumerateFiles(openFolderDialog.SelectedPath);

      // The chosen folder is saved as the starting point for the next dialog.
      _settings.LastFolderPath = openFolderDialog.SelectedPath;
      _lastFolderPath = openFolderDialog.SelectedPath;
      
      // The window is disabled while files are added and enabled again afterwards.
      MainWindowIsEnabled = false;

      foreach (var file in files)
      {
        AddToFileList(file);
      }

      MainWindowIsEnabled = true;
    }

    /// <summary>
    /// Add file to list
    /// </summary>
    private void AddFile()
    {
      // Multi-select lets several files be added in one pass. The last folder is used as the start
      // only when it still exists, otherwise the dialog starts at "C:\".
      OpenFileDialog openFileDialog = new OpenFileDialog {Multiselect = true};

      if (!string.IsNullOrEmpty(_lastFolderPath) && Directory.Exists(_lastFolderPath))
      {
        openFileDialog.InitialDirectory = _lastFolderPath;
      }
      else
      {
        openFileDialog.InitialDirectory = "C:\\";
      }
      

      // The filter shows only the current mode's source files. Encrypt mode lists files with the
      // decrypt extension, and decrypt mode lists files with the encrypt extension.
      if (EncodingMode == EncodingModes.EncryptMode)
      {
        openFileDialog.Filter = "NC|*." + _fileExtensionDecrypt;
      }
      else if (EncodingMode == EncodingModes.DecryptMode)
      {
        openFileDialog.Filter = "Encoding|*." + _fileExtensionEncrypt;
      }

      if (openFileDialog.ShowDialog() != true)
      {
        return;
      }

      // The folder of the first selected file becomes the start folder for the next dialog.
      _settings.LastFolderPath = Path.GetDirectoryName(openFileDialog.FileName);
      _lastFolderPath = Path.GetDirectoryName(openFileDialog.FileName);

      MainWindowIsEnabled = false;

      foreach (var fileName in openFileDialog.FileNames)
      {
        AddToFileList(fileName);
      }
      
      MainWindowIsEnabled = true;
      // The selection is cleared after the new rows are added.
      ListOfSelectedFiles.Clear();
    }

    /// <summary>
    /// Add file to list
    /// </summary>
    /// <param name="fileName"></param>
    private void AddToFileList(string fileName)
    {
      // Builds the target path for one candidate file and adds a row only when the file is new to
      // the list and has the mode's source extension. For example, in encrypt mode with extensions
      // "ecy" and "nc", "C:\work\part.nc" gets the target "C:\work\part.ecy".
      var fileExtension = Path.GetExtension(fileName);
      string targetFilename;
      var sourceExtension = string.Empty;

      if (UseTargetPath)
      {
        if (string.IsNullOrEmpty(TargetPath))
        {
          GetTargetFolder();
        }

        // The target name keeps only the source's base name, so the source extension is always
        // replaced by the mode's target extension.
        targetFilename = TargetPath + "\\" + Path.GetFileNameWithoutExtension(fileName);
      }
      else
      {
        targetFilename = Path.GetDirectoryName(fileName) + "\\" + Path.GetFileNameWithoutExtension(fileName);
      }

      // This collapses the doubled separator that appears when the folder already ends in a
      // backslash. For example, "C:\" + "\" + "part" becomes "C:\part". The first character is
      // kept as it is, so a network path keeps its leading "\\".
      targetFilename = targetFilename.Substring(0, 1) + targetFilename.Substring(1).Replace("\\\\", "\\");

      if (EncodingMode == EncodingModes.EncryptMode)
      {
        // In encrypt mode the target gets the encrypt extension and the source must carry the
        // decrypt extension. Decrypt mode swaps the two.
        targetFilename = targetFilename + "." + FileExtensionEncrypt;
        sourceExtension = FileExtensionDecrypt;
      }
      else if (EncodingMode == EncodingModes.DecryptMode)
      {
        targetFilename = targetFilename + "." + FileExtensionDecrypt;
        sourceExtension = FileExtensionEncrypt;
      }

      // Duplicates are found by comparing source paths in lower case, so "C:\A.NC" and "c:\a.nc"
      // count as the same file and the second is skipped.
      if (ListOfFilesToEncode.Any(f => f.NcSourceFile.ToLower() == fileName.ToLower()))
      {
        // Do not add
      }
      else
      {
        // The extension test is also case-insensitive: ".NC" matches a stored "nc". A stored
        // source extension of "*" accepts any file.
        if (fileExtension.ToLower() == "." + sourceExtension.ToLower() || sourceExtension =="*")
        {
          ListOfFilesToEncode.Add(new NcEncodingDataSet()
          {
            NcSourceFile = fileName,
            NcTargetFile = targetFilename,
            Status = string.Empty
          });
        }
      }

      // Re-checked for every candidate file, even a skipped one, so the start button matches the
      // list after each addition.
      CheckStartButton();
    }

    /// <summary>
    /// Worker is starting
    /// </summary>
    private void StartEncoding()
    {
      // Shows the progress bar at zero and hands that zero to Worker_DoWork as its starting
      // percentage.
      ProgressVisibility = Visibility.Visible;
      CurrentProgress = 0;

      _worker.RunWorkerAsync(CurrentProgress);
    }

    /// <summary>
    /// Check if input is ok
    /// </summary>
    private bool EncodeInputIsOk()
    {
      // Checks one source and target pair before it is processed. On return, _state holds the
      // outcome, and false tells Worker_DoWork to skip the file.
      _state = States.NoError;

      // A missing source sets the error flag, so its row is marked as an error.
      if (!File.Exists(_fileToEncode))
      {
        MessageBox.Show(ExtensionMethods.Translated("messagefilenotfounderror") + ": " + _fileToEncode);
        _state = States.FileNotFoundError;
        _error = true;
        return false;
      }

      if (!File.Exists(_targetFileName))
      {
        // In encrypt mode a missing target is created as an empty file before the library writes
        // to it. In decrypt mode nothing is created here, because DecryptFile creates the target
        // itself.
        if (EncodingMode == EncodingModes.EncryptMode)
        {
          if (!CreateBinaryFile())
          {
            _state = States.FileCanNotBeWrittenError;
            _error = true;
            return false;
          }
        }

        _state = States.NoError;
      }
      else
      {
        // File already exist
        var msgBoxResultOverwriteAllFiles = System.Windows.Forms.DialogResult.No;
        var doOverwrite = false;

        // Once the user has answered yes for all files, no more questions are asked during this
        // run. Worker_DoWork resets this choice at the start of each run.
        if (!_isOverwriteAllFiles)
        {
          var msgBoxResult = MessageBox.Show(_targetFileName + "\n" + ExtensionMethods.Translated("messagefileexistdoyouwanttooverwrite"), string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo);

          if (System.Windows.Forms.DialogResult.Yes == msgBoxResult)
          {
            // The "overwrite all" question is only asked when the list holds more than one file.
            if (ListOfFilesToEncode.Count > 1)
            {
              msgBoxResultOverwriteAllFiles = MessageBox.Show(ExtensionMethods.Translated("messagefileexistdoyouwanttooverwriteallfiles"), string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo);
              
              if (System.Windows.Forms.DialogResult.Yes == msgBoxResultOverwriteAllFiles)
              {
                _isOverwriteAllFiles = true;
              }
              else
              {
                _isOverwriteAllFiles = false;
              }
            }
            doOverwrite = true;
          }

          if (System.Windows.Forms.DialogResult.No == msgBoxResult)
          {
            doOverwrite = false;
          }
        }

        // A refusal returns false with FileNotOverwrite but does not set _error. The row then gets
        // the "not overwritten" status without the error prefix.
        if (doOverwrite || _isOverwriteAllFiles)
        {
          _state = States.FileOverwrite;
        }
        else
        {
          _state = States.FileNotOverwrite;
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Start encrypt file
    /// </summary>
    /// <returns></returns>
    private int EncryptFile()
    {
      // Calls the native encoder for the current pair and turns its return code into _state. In
      // this code, 1 means success, -1 to -4 are named errors, and any other value is also treated
      // as success.
      var result = 0;
      // The library writes a zero-terminated error text into this 256-byte buffer.
      sbyte[] buffer = new sbyte[256];

      try
      {
        result = encode_cnc_file(_fileToEncode, _targetFileName, Password, buffer);

        switch (result)
        {
          case 1:
            _state = States.NoError;
            break;
          case -1:
            _state = States.NoPasswordError;
            _error = true;
            break;
          case -2:
            _state = States.FileLengthNegativeError;
            _error = true;
            break;
          case -3:
            _state = States.FileOffsetNegativeError;
            _error = true;
            break;
          case -4:
            _state = States.PasswordToLong;
            _error = true;
            break;
          default:
            _state = States.NoError;
            break;
        }
      }
      catch (Exception)
      {
        MessageBox.Show(ExtensionMethods.Translated("messageerrorwhileusingencryption"));
        _state = States.EncodingDllError;
        _error = true;
        return 0;
      }

      var sb = new StringBuilder();

      // Reads the error text up to the first zero byte and turns each byte into one character. A
      // buffer with no zero is read to its full 256 bytes.
      foreach (sbyte b in buffer)
      {
        if (b == 0)
        {
          break; //end of string
        }

        sb.Append((char) b);
      }

      var errorText = sb.ToString();

      // The error text is only shown when the return code mapped to an error state.
      if (_state != States.NoError)
      {
        MessageBox.Show(ExtensionMethods.Translated("messagecouldnotencryptfile") + ": " + _fileToEncode +
                        $"\nGALVOTIXEncrypt Error: {errorText}");
        _error = true;
      }

      // The raw return code is returned, and Worker_DoWork shows it as the count in the row
      // status.
      return result;
    }

    /// <summary>
    /// Start decrypting file
    /// </summary>
    /// <returns></returns>
    private int DecryptFile()
    {
      // Decodes the source file chunk by chunk through the native decoder and writes the text to a
      // new target. It returns the total number of decoded characters, or records EncodingDllError
      // if anything fails.
      var result = 0;
      StreamWriter asciiEnout = null;

      try
      {
        var fi = new FileInfo(_fileToEncode);
        long charCnt = 0;
        var encode = new ASCIIEncoding();
        var buffer = new byte[1000];
        var errorBuffer = new byte[256];

        // An existing target is deleted first, so File.AppendText below starts from an empty file
        // instead of adding to old content.
        if (File.Exists(_targetFileName))
        {
          File.Delete(_targetFileName);
        }

        asciiEnout = File.AppendText(_targetFileName);

        // The offset advances by the number of bytes the decoder reports for each call. For
        // example, returns of 1000, 1000 and 500 on a 2500-byte file give offsets 0, 1000 and
        // 2000, and the loop then stops with charCnt at 2500.
        for (var fileoffset = 0; fileoffset < fi.Length; fileoffset += result)
        {
          // The error buffer is passed to the library but never read here.
          result = decode_cnc_file(buffer, _fileToEncode, fileoffset, buffer.Length, Password, errorBuffer);
          charCnt += result;

          // A negative count is turned into an exception so that the outer catch closes the
          // target and records EncodingDllError for this file.
          if (result < 0)
          {
            throw new Exception("decoded bytes negative");
          }

          try
          {
            // ASCII decoding maps each byte to one character, so the first result characters match
            // the bytes the decoder filled. Any NUL characters among them are dropped before
            // writing.
            var decoded = encode.GetString(buffer);
            var chunk = decoded.Substring(0, result);

            chunk = chunk.Replace("\0", "");

            asciiEnout.Write(chunk);
            // Flushing after each chunk pushes every decoded piece to the file as soon as it is
            // written.
            asciiEnout.Flush();
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message);
            asciiEnout.Close();
          }
        }

        asciiEnout.Close();
        // On success the method returns the total character count, not the last chunk's count.
        result = (int) charCnt;
      }
      catch (Exception ex)
      {
        asciiEnout?.Close();
        MessageBox.Show(ex.Message);
        _state = States.EncodingDllError;
        _error = true;
      }

      return result;
    }

    /// <summary>
    /// Create new encrypt file
    /// </summary>
    /// <returns></returns>
    private bool CreateBinaryFile()
    {
      // FileMode.Create makes a zero-length file, or truncates an existing one. This checks that
      // the target can be written before the encoder runs.
      try
      {
        var fs = new FileStream(_targetFileName, FileMode.Create);
        var writer = new BinaryWriter(fs);

        writer.Close();
        fs.Close();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ExtensionMethods.Translated("messagecouldnotcreatethenewfile") + ": " + ex.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Convert byte array to string
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public string ConvertByteBufferToString(byte[] buffer)
    {
      // Returns the ASCII text before the first zero byte. For example, the bytes 65, 66, 0 give
      // "AB". A buffer that starts with a zero, or has no zero at all, leaves idx at 0, so the
      // result is empty.
      var idx = 0;

      for (var i = 0; i < buffer.Length; i++)
      {
        if (buffer.ElementAt(i) == 0)
        {
          idx = i;
          break;
        }
      }

      if (idx == 0)
        return "";

      var enc = new ASCIIEncoding();
      var result = enc.GetString(buffer).Substring(0, idx);

      return result;
    }

    /// <summary>
    /// Save the app settings
    /// </summary>
    public void SaveGalvotixAppSettings()
    {
      // Writes the whole settings object as indented JSON over the file, including the last
      // language, folders, extensions and log path. The folder was already created in the
      // constructor.
      File.WriteAllText(_galvotixAppSettingFile, JsonConvert.SerializeObject(_settings, Formatting.Indented));
    }

    /// <summary>
    /// User dragged files into the gui
    /// </summary>
    /// <param name="fileNames"></param>
    internal void DroppedFiles(string[] fileNames)
    {
      // Dropped paths go through the same checks as dialog additions, but they do not change the
      // last folder used by the dialogs.
      MainWindowIsEnabled = false;

      foreach (var fileName in fileNames)
      {
        AddToFileList(fileName);
      }

      MainWindowIsEnabled = true;
    }

    /// <summary>
    /// Start the encoding process
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on the worker thread. Each pass processes the whole list once, and the loop ends when
      // the progress reaches 100, which happens after the last file is counted.
      var currentProgress = (int) e.Argument;
      var doneFiles = 0.0;

      while (!_worker.CancellationPending && currentProgress < 100)
      {
        // The log lines, the selection and the "overwrite all" answer are reset at the start of
        // each pass, so earlier runs have no effect on this one.
        _logdata.Clear();
        ListOfSelectedFiles.Clear();
        _isOverwriteAllFiles = false;

        // The password is checked before any file is touched. An empty password, or one longer
        // than 56 characters, ends the run before the window is disabled.
        if (string.IsNullOrEmpty(Password))
        {
          MessageBox.Show(ExtensionMethods.Translated("messagepasswordneedsmoreparameter"));
          _state = States.NoPasswordError;
          _error = true;
          return;
        }

        if (Password.Length > 56)
        {
          MessageBox.Show(ExtensionMethods.Translated("messagepasswordistolong"));
          _state = States.PasswordToLong;
          _error = true;
          return;
        }

        MainWindowIsEnabled = false;

        foreach (var ncDataSetToEncode in ListOfFilesToEncode)
        {
          // The error flag is cleared for each file, so an error in one file does not mark the
          // next one.
          _error = false;
          var cnt = 0;

          _fileToEncode = ncDataSetToEncode.NcSourceFile;
          _targetFileName = ncDataSetToEncode.NcTargetFile;

          // The target's folder is created if needed, because a target folder or source folder
          // chosen earlier may no longer exist.
          var dirPart = Path.GetDirectoryName(_targetFileName);

          if (!Directory.Exists(dirPart))
          {
            Directory.CreateDirectory(dirPart);
          }

          // When the input check fails, cnt stays 0 and the file is still counted for progress.
          // Its status is then taken from the state the check left behind.
          if (EncodeInputIsOk())
          {
            switch (EncodingMode)
            {
              case EncodingModes.EncryptMode:
                cnt = EncryptFile();
                break;
              case EncodingModes.DecryptMode:
                cnt = DecryptFile();
                break;
            }
          }

          // calculate progress and report
          doneFiles++;
          // The percentage is the share of processed files, cut down to a whole number. With three
          // files the reports are 33, 66 and 100.
          currentProgress = (int) ((doneFiles / ListOfFilesToEncode.Count) * 100);

          _worker.ReportProgress(currentProgress);

          // The row is looked up again by its exact source path, and the status is written into
          // that row.
          var dataSet = ListOfFilesToEncode.FirstOrDefault(i => i.NcSourceFile == ncDataSetToEncode.NcSourceFile);
          var status = string.Empty;

          // Each state maps to one translated status text. A state with no case here leaves the
          // status empty.
          switch (_state)
          {
            case States.NoError:
              status = ExtensionMethods.Translated("messagefilefinished");
              break;
            case States.UnknownError:
              status = ExtensionMethods.Translated("messageunknownerror");
              break;
            case States.FileNotFoundError:
              status = ExtensionMethods.Translated("messagefilenotfounderror");
              break;
            case States.FileCanNotBeWrittenError:
              status = ExtensionMethods.Translated("messagefilecannotbewrittenerror");
              break;
            case States.FileOverwrite:
              status = ExtensionMethods.Translated("messagefileisoverwritten");
              break;
            case States.FileNotOverwrite:
              status = ExtensionMethods.Translated("messagefileisnotoverwritten");
              break;
            case States.NoPasswordError:
              status = ExtensionMethods.Translated("messagepasswordneedsmoreparameter");
              break;
            case States.EncodingDllError:
              status = ExtensionMethods.Translated("messagesomethinggoeswrongatencoding");
              break;
            case States.PasswordToLong:
              status = ExtensionMethods.Translated("messagepasswordistolong");
              break;
            case States.FileOffsetNegativeError:
              status = ExtensionMethods.Translated("messagefileoffsetisnegativeerror");
              break;
            case States.FileLengthNegativeError:
              status = ExtensionMethods.Translated("messagefilelengthisnegative");
              break;
          }

          if (!(dataSet is null))
          {
            string msg;

            // A failed file gets the error prefix, the error color 1 and no link. A finished file
            // gets color 0 and a link to the folder that holds the target.
            if (_error)
            {
              status = ExtensionMethods.Translated("messageerror") + " " + status;
              dataSet.Color = 1;
              dataSet.Link = string.Empty;
            }
            else
            {
              // cnt is the value returned by EncryptFile or DecryptFile.
              var chars = string.Format(" {0} " + ExtensionMethods.Translated("messagecharsareencoded"), cnt);
              status = status + " | " + chars;
              dataSet.Color = 0;
              dataSet.Link = Path.GetDirectoryName(_targetFileName);
            }

            // The same text is shown in the row and kept for the log, ending with the target path.
            msg = string.Format(status + " | {0}", _targetFileName);
            dataSet.Status = msg;

            _logdata.Add(msg);
          }
        }

        // is init of log path
        if (!string.IsNullOrEmpty(_settings.LogPath))
        {
          if (!Directory.Exists(_settings.LogPath))
          {
            Directory.CreateDirectory(_settings.LogPath);
          }

          var dt = DateTime.Now;
          // The file name starts with the year, month, day, hour, minute and second joined by
          // underscores, with no zero padding, so a minute of 5 appears as "5".
          var date = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_", dt.Year.ToString(), dt.Month.ToString(),
            dt.Day.ToString(), dt.Hour.ToString(), dt.Minute.ToString(), dt.Second.ToString());

          // The trailing backslash is added to the stored settings value itself, so it is kept the
          // next time the settings are saved.
          if (!_settings.LogPath.EndsWith("\\"))
          {
            _settings.LogPath += "\\";
          }

          var sw = new StreamWriter(_settings.LogPath + date + "Encoding.log");

          foreach (string s in _logdata)
          {
            sw.WriteLine(s);
          }

          sw.Close();
        }

        string message;

        // The summary counts every file in the list, whatever its outcome, and uses the singular
        // text only for exactly one file.
        if (ListOfFilesToEncode.Count == 1)
        {
          message = string.Format("{0} ", ListOfFilesToEncode.Count) + ExtensionMethods.Translated("messagefilefinished");
        }
        else
        {
          message = string.Format("{0} ", ListOfFilesToEncode.Count) + ExtensionMethods.Translated("messagefilesfinished");
        }

        MessageBox.Show(message);

        ProgressVisibility = Visibility.Hidden;
        MainWindowIsEnabled = true;
      }

      // The final percentage becomes the worker's result. CancelAsync then sets the cancellation
      // flag on the worker.
      e.Result = currentProgress;
      _worker.CancelAsync();
    }

    /// <summary>
    /// Progress changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // The bound progress value takes each percentage reported by Worker_DoWork.
      CurrentProgress = e.ProgressPercentage;
    }

    /// <summary>
    /// Process is finished
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    }
  }
}
