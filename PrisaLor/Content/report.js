// Gemeinsame Hilfen der Berichtsseiten (Views): Aufruf der JSON-Routen, Darstellung der Berichte als Tabellen
function call(method, url, body) {
    if (!/[?&]me=/.test(url)) url += (url.indexOf('?') < 0 ? '?' : '&') + 'me=' + encodeURIComponent(me);
    return fetch(url, { method: method, headers: { 'Content-Type': 'application/json' }, body: body === undefined ? undefined : JSON.stringify(body) })
        .then(function (r) { return r.text(); }).then(function (t) { try { return JSON.parse(t); } catch (e) { return t; } });
}
function rows(list) {
    var t = document.createElement('table'); t.border = 1;
    if (list.length && typeof list[0] === 'object') { var h = t.insertRow(); Object.keys(list[0]).forEach(function (k) { h.insertCell().textContent = k; }); }
    list.forEach(function (r) { var tr = t.insertRow(); (typeof r === 'object' ? Object.keys(r).map(function (k) { return r[k]; }) : [r]).forEach(function (v) { tr.insertCell().textContent = v; }); });
    return t;
}
function render(data) {
    var el = document.getElementById('out'); el.innerHTML = '';
    if (data === null || typeof data !== 'object') { el.textContent = data || 'Keine Daten'; return; }
    [].concat(data).forEach(function (m) {
        var t = document.createElement('table'); t.border = 1;
        Object.keys(m).forEach(function (k) {
            var tr = t.insertRow(), td; tr.insertCell().textContent = k; td = tr.insertCell();
            if (Array.isArray(m[k])) td.appendChild(rows(m[k])); else td.textContent = m[k];
        });
        el.appendChild(t);
    });
}
function dates() { return [document.getElementById('from').value, document.getElementById('to').value]; }
var me = new URLSearchParams(location.search).get('me') || '';
