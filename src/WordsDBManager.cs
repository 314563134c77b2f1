/*
 * Keeps word lists for lengths 3 to 7, read from Resources text files for the current language,
 * and serves random words by difficulty band and membership checks. Both public lookups first
 * compare the cached language with StatePersister's and reload every list if it changed. Start
 * creates both collections and registers the instance in Toolbox, so it must run before any
 * lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;

public class WordsDBManager : MonoBehaviour {

	/// <summary>
	/// Keys run from "Words3" to "Words7". GetWordWithLexxDiff treats a word's position in its list
	/// as a difficulty percentile.
	/// </summary>
	public Dictionary<string, List<string>> libDic;

	public bool loadDbAtStart = true;

	public const string wordsKey = "Words";
	public const string words3Key = "Words3";
	public const string words4Key = "Words4";
	public const string words5Key = "Words5";
	public const string words6Key = "Words6";
	public const string words7Key = "Words7";
	/// <summary>
	/// Holds extra words that IsWordInDB checks only after the main list misses.
	/// </summary>
	List<string> _addWordsDB;
	
	WWConstants.Languages _currentLang;
	
	StatePersister _sp;

	void Awake(){
		DontDestroyOnLoad(gameObject);
	}

	void Start () {
		Toolbox.Instance.wordsDBManager = this;
		
		_sp = Toolbox.Instance.statePersister;
		_currentLang = _sp.currentLanguage;

		libDic = new Dictionary<string, List<string>>();
		_addWordsDB = new List<string>();

		if(loadDbAtStart){
			LoadDBsDifficaltOrder();
		}
	}

	public string GetWordWithLexxDiff(int size, int minDiff, int maxDiff){
		if(_currentLang != _sp.currentLanguage){
			ChangeLanguage(_sp.currentLanguage);
		}

		size = Mathf.Clamp(size, 3, 7);
		minDiff = Mathf.Clamp(minDiff, 0, 100);
		maxDiff = Mathf.Clamp(maxDiff, 0, 100);

		// The clamped size always gives an existing key; for example, size 9 becomes 7 and the key
		// "Words7".
		string dicName = wordsKey+size;

		List<string> words = libDic[dicName];

		int wordsCount = words.Count;

		// With 1000 words, minDiff 20 and maxDiff 40 give minPoz 200 and maxPoz 400, so the index
		// is drawn from 200 to 394.
		int minPoz = (int) (wordsCount * (minDiff / 100f));
		int maxPoz = (int) (wordsCount * (maxDiff / 100f));

		// Random.Range with ints excludes the upper bound, and the extra 5 keeps the last few
		// entries of the range out of reach. A range narrower than that gives minPoz.
		string randomWord = words[UnityEngine.Random.Range(minPoz, Math.Max(minPoz + 1, maxPoz - 5))];

		// Moving the pick to the end makes repeats less likely, and it shifts each later word down
		// one position.
		words.Remove(randomWord);
		words.Add(randomWord);
		
		return randomWord.ToUpper().Trim();
	}

	public void ChangeLanguage(WWConstants.Languages lang){
		_currentLang = lang;

		LoadDBsDifficaltOrder();
	}

	public bool IsWordInDB(string wordToCheck){
		if(_currentLang != _sp.currentLanguage){
			ChangeLanguage(_sp.currentLanguage);
		}

		// Length is not clamped, so a word outside 3 to 7 letters has no key and the indexer
		// throws KeyNotFoundException.
		int size = wordToCheck.Length;

		List<string> dic = libDic[wordsKey+size];

		// Only the all-lowercase or all-uppercase form matches, so mixed-case entries are never
		// found.
		bool inDB = dic.Contains(wordToCheck.ToLower()) || dic.Contains(wordToCheck.ToUpper());

		if(inDB){
			return true;
		}

		bool inNewGeneratedDB =  _addWordsDB.Contains(wordToCheck.ToLower()) || 
								_addWordsDB.Contains(wordToCheck.ToUpper());

		return inNewGeneratedDB;
	}

	/// <summary>
	/// Lists are split on line breaks, Windows ones taken whole.
	/// </summary>
	void LoadDBsDifficaltOrder(){
		// Each call replaces all six lists, which drops any reordering done by
		// GetWordWithLexxDiff. A trailing line break in a file leaves an empty last entry.
		string wordsResourcesPath = "WordsDB/words_3_" + _currentLang.ToString();

		TextAsset wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		string text = wordsFile.text;

		// **** 3 letter Words ****
		
		libDic[words3Key] = Regex.Split(text, "\r\n|\n|\r").ToList();

		// **** 4 letter Words ****
		
		wordsResourcesPath = "WordsDB/words_4_" + _currentLang.ToString();

		wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		text = wordsFile.text;

		libDic[words4Key] = Regex.Split(text, "\r\n|\n|\r").ToList();

		// **** 5 letter Words ****

		wordsResourcesPath = "WordsDB/words_5_" + _currentLang.ToString();

		wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		text = wordsFile.text;

		libDic[words5Key] = Regex.Split(text, "\r\n|\n|\r").ToList();

		// **** 6 letter Words ****
		
		wordsResourcesPath = "WordsDB/words_6_" + _currentLang.ToString();

		wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		text = wordsFile.text;

		libDic[words6Key] = Regex.Split(text, "\r\n|\n|\r").ToList();

		// **** 7 letter Words ****
		
		wordsResourcesPath = "WordsDB/words_7_" + _currentLang.ToString();

		wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		text = wordsFile.text;

		libDic[words7Key] = Regex.Split(text, "\r\n|\n|\r").ToList();

		// **** Additional Words ****

		wordsResourcesPath = "WordsDB/AddDB/" + _currentLang + "New";

		wordsFile = Resources.Load(wordsResourcesPath) as TextAsset;
		text = wordsFile.text;

		_addWordsDB = Regex.Split(text, "\r\n|\n|\r").ToList();
	}
}
