// Functions the client calls through JS interop.
(function () {
    const editors = {};

    // The editor's element is rendered after the call that asks for it, so wait for it a little.
    function initQuill(name, id, tries) {
        const el = document.getElementById(id);
        if (!el) {
            if ((tries || 0) < 40) setTimeout(() => initQuill(name, id, (tries || 0) + 1), 50);
            return;
        }
        if (editors[name] && editors[name].root.isConnected) return;
        editors[name] = new Quill(el, { theme: 'snow' });
    }
    const clearQuill = name => editors[name] && editors[name].setText('');
    const quillContent = name => editors[name] && editors[name].getText().trim() ? editors[name].root.innerHTML : '';

    Object.assign(window, {
        startAOS: () => AOS.init(),

        sendNotification: (title, body) => {
            if (!('Notification' in window)) return;
            const show = () => new Notification(title, { body: body });
            if (Notification.permission === 'granted') show();
            else if (Notification.permission !== 'denied') Notification.requestPermission().then(p => p === 'granted' && show());
        },

        setFocus: id => { const el = document.getElementById(id); if (el) el.focus(); },

        downloadFile: (fileName, base64) => {
            const link = document.createElement('a');
            link.href = 'data:application/octet-stream;base64,' + base64;
            link.download = fileName;
            document.body.appendChild(link);
            link.click();
            link.remove();
        },

        initCallLogQuill: id => initQuill('callLog', id),
        clearCallLogQuill: () => clearQuill('callLog'),
        getCallLogQuillContent: () => quillContent('callLog'),
        initNotesQuill: id => initQuill('notes', id),
        clearNotesQuill: () => clearQuill('notes'),
        getNotesQuillContent: () => quillContent('notes'),

        // The vehicle column scrolls up and down with the day grid.
        syncCalViewScrolls: () => {
            const grid = document.getElementById('mainData'), left = document.getElementById('mainDataLeft');
            if (grid && left) grid.onscroll = () => { left.scrollTop = grid.scrollTop; };
        },

        resetCalScroll: () => {
            for (const id of ['mainData', 'mainDataLeft']) {
                const el = document.getElementById(id);
                if (el) el.scrollTop = el.scrollLeft = 0;
            }
        }
    });
})();
