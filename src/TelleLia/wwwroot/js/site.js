// TelleLia: posts forms with fetch and loads paged lists and lookups.
function show(text) { document.getElementById('msg').textContent = text || ''; }

function answer(json) {
    var rm = json.ResponseModel || json;
    show(rm.ErrorMessage || rm.SuccessMessage || json.message || json.errorMessage || (rm.IsSuccess ? 'Done.' : ''));
    return rm;
}

document.addEventListener('submit', async function (e) {
    var form = e.target;
    if (!form.hasAttribute('data-ajax')) return;
    e.preventDefault();
    var data = new FormData(form);
    var target = form.dataset.target && document.querySelector(form.dataset.target);
    if (form.method.toLowerCase() === 'get') {
        var res = await fetch(form.action + '?' + new URLSearchParams(data));
        target.innerHTML = await res.text();
        return;
    }
    var text = await (await fetch(form.action, { method: 'POST', body: data })).text();
    try { var json = JSON.parse(text); } catch (err) { return show(text); }
    var rm = answer(json);
    if (target && json.data) {
        var body = new FormData();
        body.append('Data', JSON.stringify(json.data));
        target.innerHTML = await (await fetch('/Admin/BindInValidGSTIN', { method: 'POST', body: body })).text();
    }
    if (rm.IsSuccess && rm.IsRedirect && rm.RedirectUrl) location.href = rm.RedirectUrl;
    else if (rm.IsSuccess && (json.ReturnUrl || form.dataset.next)) location.href = json.ReturnUrl || form.dataset.next;
});

document.addEventListener('click', async function (e) {
    var get = e.target.dataset && e.target.dataset.get;
    if (get) document.querySelector(e.target.dataset.into).innerHTML = await (await fetch(get)).text();
    var url = e.target.dataset && e.target.dataset.post;
    if (!url) return;
    answer(await (await fetch(url, { method: 'POST' })).json());
    var box = e.target.closest('[data-list]');
    if (box) loadList(box, box.page);
});

async function loadList(box, page) {
    var q = new URLSearchParams({ SearchText: box.querySelector('[name=SearchText]').value, PageNumber: page,
        PageSize: box.dataset.size || 10, OrderBy: box.dataset.orderBy || 'ID', OrderDir: box.dataset.orderDir || 'desc' });
    var json = await (await fetch(box.dataset.list + '?' + q)).json();
    var body = new FormData();
    body.append('Data', json.ResponseModel.Data || '[]');
    box.querySelector('.rows').innerHTML = await (await fetch(box.dataset.load, { method: 'POST', body: body })).text();
    box.querySelector('.pager').textContent = 'Page ' + page + ' of ' + (json.TotalPages || 0) + ', ' + (json.RecordCount || 0) + ' in all';
    box.querySelector('.prev').disabled = !json.HasPreviousPage;
    box.querySelector('.next').disabled = !json.HasNextPage;
    box.page = page;
}

document.querySelectorAll('[data-list]').forEach(function (box) {
    box.insertAdjacentHTML('afterbegin', '<input name="SearchText" placeholder="Search"> <button class="go">Search</button>');
    box.insertAdjacentHTML('beforeend', '<div class="rows"></div><button class="prev">Previous</button> <span class="pager"></span> <button class="next">Next</button>');
    box.querySelector('.go').onclick = function () { loadList(box, 1); };
    box.querySelector('.prev').onclick = function () { loadList(box, box.page - 1); };
    box.querySelector('.next').onclick = function () { loadList(box, box.page + 1); };
    loadList(box, 1);
});

async function fillOptions(el, url) {
    var json = await (await fetch(url)).json();
    var items = json.IsSuccess ? JSON.parse(json.Data) : [];
    if (el.dataset.checks) {
        el.innerHTML = items.map(function (i) {
            return '<label><input type="checkbox" name="' + el.dataset.checks + '" value="' + i.Value + '"' + (i.IsSelected ? ' checked' : '') + '> ' + i.Text + '</label> ';
        }).join('');
        return;
    }
    el.innerHTML = '<option value="0">Select</option>' + items.map(function (i) {
        return '<option value="' + i.Value + '"' + (i.Value == el.dataset.value ? ' selected' : '') + '>' + i.Text + '</option>';
    }).join('');
}

document.querySelectorAll('[data-options]').forEach(function (el) {
    var parent = el.dataset.parent && el.form.elements[el.dataset.parent];
    if (parent) {
        parent.addEventListener('change', function () { fillOptions(el, el.dataset.options + parent.value); });
        if (el.dataset.value) fillOptions(el, el.dataset.options + parent.dataset.value);
    } else fillOptions(el, el.dataset.options);
});
