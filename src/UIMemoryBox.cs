/*
 * Shows a scrolling story text for the stage set by GlobalVars.CurStageNum: each entry in that
 * stage's text resource is revealed only when its stage has three stars, and a counter shows
 * unlocked entries out of the total. OnShow rebuilds everything through ReadData, resets the
 * scroll view and starts music. OnUpdate toggles the up and down arrows from the story label's
 * scroll position and height, and closing returns to the map or ends the game depending on app
 * flow.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class UIMemoryBox : UIWindow
{
    int m_stageCount = 0;
    int m_3StarCount = 0;

    UILabel m_starLabel;
    UILabel m_storyLabel;

    TweenColor m_downArrowTweener;
    TweenColor m_upArrowTweener;

    Dictionary<int, string> m_memoryMap = new Dictionary<int, string>();

    public UIMemoryBox()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick( "CloseBtn", new EventDelegate.Callback( OnCloseBtn ) );

        m_starLabel = UIToolkits.FindComponent<UILabel>( mUIObject.transform, "StarLabel" );
        m_storyLabel = UIToolkits.FindComponent<UILabel>( mUIObject.transform, "StroyLabel" );

        m_downArrowTweener = this.GetChildComponent<TweenColor>( "DownArrow" );
        m_upArrowTweener = this.GetChildComponent<TweenColor>( "UpArrow" );
    }

    public override void OnShow()
    {
        base.OnShow();
        ReadData();
        m_starLabel.text = string.Format( "{0}/{1}", m_3StarCount, m_stageCount );

        AudioController.PlayMusic( "GameMusicJelly" );

        UIScrollView scrollView = GetChildComponent<UIScrollView>( "Scroll View" );
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Resets the counters and the label on each call, so reopening the window doesn't add to
    /// previous totals.
    /// </summary>
    private void ReadData()
    {
        m_3StarCount = 0;
        m_stageCount = 0;
        m_memoryMap.Clear();

        // clear prev
        m_storyLabel.text = string.Empty;

        string txt = string.Empty;
        string fileText = ResourceManager.Singleton.LoadTextFile( "MemoryBox"+ GlobalVars.CurStageNum );
        // A missing or empty resource leaves the label empty and the counter reading "0/0".
        if( fileText != string.Empty )
        {
            StringReader reader = new StringReader( fileText );
            string line = reader.ReadLine();
            while( line != null )
            {
                // Any line containing "//" is skipped, not only lines that start with it.
                if( line.Contains( "//" ) )
                {
                    line = reader.ReadLine();
                    continue;
                }
                if( string.IsNullOrEmpty( line ) )
                {
                    line = reader.ReadLine();
                    continue;
                }

                string[] values = ResourceManager.loadTextDataFromString( line );
                if( values.Length > 0 )
                {
                    int stageNum = Convert.ToInt32( values[0] );
                    // values[0] is a 1-based stage number. For example, stage 4 reads
                    // StageStarArray[3]; at 3 stars its story from values[1] is appended,
                    // otherwise the localized unlock hint with 4 is appended.
                    if( GlobalVars.StageStarArray[stageNum - 1] == 3 )
                    {
                        txt += values[1];
                        m_3StarCount++;
                    }
                    else
                    {
                        txt += string.Format( Localization.Get( "MemoryBoxUnlockText" ), stageNum );
                    }
                    txt += "\n\n";

                    ++m_stageCount;
                }

                line = reader.ReadLine();
            }

            reader.Close();
        }

        // "<Br>" markers inside story text become line breaks only after all entries are joined.
        txt = txt.Replace( "<Br>", "\n" );
        m_storyLabel.text = txt;
        // Sets the label height to the printed height, so OnUpdate's arrow checks use the full
        // text length.
        m_storyLabel.height = (int)m_storyLabel.printedSize.y;
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        int storyHeight = m_storyLabel.height;
        bool needUpArrow = false;
        bool needDownArrow = false;
        // For example, a parent y of -100 with story height 900 gives -1000 < -800, so the down
        // arrow shows; -100 is not above -35, so the up arrow hides.
        if( m_storyLabel.transform.parent.localPosition.y > -35f )
            needUpArrow = true;
        if( m_storyLabel.transform.parent.localPosition.y - storyHeight < -800f  )
            needDownArrow = true;        

        if( needUpArrow )
        {
            m_upArrowTweener.gameObject.SetActive( true );
        }
        else
        {
            m_upArrowTweener.gameObject.SetActive( false );
        }
        if( needDownArrow )
        {
            m_downArrowTweener.gameObject.SetActive( true );
        }
        else
        {
            m_downArrowTweener.gameObject.SetActive( false );
        }
    }

    public void OnCloseBtn()
    {
        if( MapController.Instance != null )
        {
            MapController.Instance.Map.CameraMove( false );
        }
        HideWindow();
        // In the Game flow, the flow is switched to Map before EndGame starts, then the map music
        // plays; otherwise only the main menu and map music return.
        if( GlobalVars.CurAppFlow == TAppFlow.Game )
        {
            GlobalVars.CurAppFlow = TAppFlow.Map;
            CapsApplication.Singleton.StartCoroutine( CapsAppLaugher.Instance.EndGame() );
            AudioController.PlayMusic( "mainMap" );
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
            AudioController.PlayMusic( "mainMap" );
        }
    }
}
